/*
 * Package selection state: it points the selector manager at _packageSelector before the base
 * enter or resume runs, and Escape calls the manager's back handler.
 */
using System;

using UnityEngine;

namespace GameState
{
	using Core;
	
	[System.Serializable]
	public class GameStatePackages : AbstractGameState
	{
		public int _packageSelector;
		public Gui.Menu.Package.GuiPackageViewSelector _selectPackageManager;
	
		public GameStatePackages()
		{

		}
		
		public override void Resume()
		{
			_selectPackageManager.SelectManager(_packageSelector);
			base.Resume();
		}
		
		public override void Enter()
		{
			_selectPackageManager.SelectManager(_packageSelector);
			base.Enter();
		}
		
		public override void Update()
		{
			if (Input.GetKeyUp(KeyCode.Escape))
				_selectPackageManager.OnBackTopicPop();
		}
	}
}
