/*
 * Game-over state: entering it plays the game over sound and deletes save slot 0, and Escape
 * finishes the current game.
 */
using System;

using UnityEngine;

namespace GameState
{
	using Core;
	
	[System.Serializable]
	public class GameStateFinalResult : AbstractGameState
	{
		public GameStateFinalResult()
		{
		}
		
		public override void Enter()
		{
			base.Enter();
			
			global::MasterAudio.PlaySound("GameOver");
			
			MasterManager.GameData.DeleteSaveGame(0);
		}
		
		public override void Update()
		{
			if (Input.GetKeyUp(KeyCode.Escape))
				Game.Instance.OnFinishCurrentGame();
		}
	}
}
