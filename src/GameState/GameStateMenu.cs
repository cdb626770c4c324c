/*
 * Main menu state: entering or resuming starts the Menu playlist unless that playlist is already
 * loaded and playing, and Escape shows the quit panel.
 */
using System;

using UnityEngine;

namespace GameState
{
	using Core;
	using Common;
	
	[System.Serializable]
	public class GameStateMenu : AbstractGameState
	{
		public UIPanel _quitGamePanel;

		public GameStateMenu()
		{
		}
		
		public override void Enter()
		{
			base.Enter();
			StartOrContinueMenuMusic();
		}
		
		public override void Resume()
		{
			base.Enter();
			StartOrContinueMenuMusic();
		}

		private void StartOrContinueMenuMusic(){
			var musicController = Core.Game.Instance._musicController;
			// Restarting only in those cases keeps already playing menu music from starting over
			// when the state resumes.
			if(!musicController.HasPlaylist 
				|| musicController.PlaylistName != "Menu" 
				|| musicController.PlaylistState != PlaylistController.PlaylistStates.Playing){
				Core.Game.Instance._musicController.StartPlaylist("Menu");
			}
		}

		public override void Update()
		{
			if (Input.GetKeyUp(KeyCode.Escape))
				_quitGamePanel.gameObject.SetActive(true);
		}
	}
}
