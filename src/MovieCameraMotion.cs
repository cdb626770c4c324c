/*
 * An empty MonoBehaviour with no fields or methods of its own.
 */
using UnityEngine;

using Model.RPG.Characters.Values;


public class MovieCameraMotion : MonoBehaviour{
	// Movie Camera
	
}
