using UnityEngine;

using Model.RPG.Characters.Attributes;
using Model.RPG.Characters.Values;

using Common.Logic.Maze;

public class MovieCameraMotion : MonoBehaviour{
	// Movie Camera
	
}
