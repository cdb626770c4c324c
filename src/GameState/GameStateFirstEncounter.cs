/*
 * Shows a one-time panel the first time each monster is met, remembered in GamePrefs under
 * MonsterHead plus the language plus the monster's AssetID. The combat variant also arms combat: a
 * known monster, or any monster in tutorial mode, goes straight to combat, while a new one gets
 * the panel, and Exit pushes combat after it closes. The panel is not pushed again while it is
 * current, so monsters met meanwhile join the open panel.
 */
using System;

using UnityEngine;

namespace GameState
{
	using Core;
	using Gui.Menu;
	using Model.Dungeon;
	using Model.RPG.Characters;
	
	[System.Serializable]
	public class GameStateFirstEncounter : AbstractGameState
	{
		public GuiFirstEncounter _firstEncounter;

		public const string MonsterHead = "Monster.";
		
		public GameStateFirstEncounter()
		{
		}

		private bool _jumpIntoCombat;
		public void OnFirstEncounterPushState(Character character)
		{
			if(Core.Game.Instance.IsInTutorialMode){
				return;
			}
			string head = MonsterHead + GamePrefs.GetString("Language", string.Empty);
			if (GamePrefs.GetInt(head + character.AssetID, 0) == 0)
			{
				GamePrefs.SetInt(head + character.AssetID, 1);
				_firstEncounter._monsterEncountered.Add(character);
				
				if (Game.GetGameStateStack.GetCurrentGameState != this) // Don't push first encounter twice
					Game.GetGameStateStack.PushState(this);
			}
		}

		public void OnFirstEncounterPushStateBeforeCombat(DungeonCharacter dc)
		{
			Character character = dc._character;
			_jumpIntoCombat = true;

			if(Core.Game.Instance.IsInTutorialMode){
				JumpIntoCombat();
				return;
			}

			string head = MonsterHead + GamePrefs.GetString("Language", string.Empty);
			if (GamePrefs.GetInt(head + character.AssetID, 0) == 0)
			{
				GamePrefs.SetInt(head + character.AssetID, 1);
				_firstEncounter._monsterEncountered.Add(character);
				
				if (Game.GetGameStateStack.GetCurrentGameState != this) // Don't push first encounter twice
					Game.GetGameStateStack.PushState(this);
			}else{
				JumpIntoCombat();
			}
		}
		
		public override void Enter()
		{
			base.Enter();

			global::MasterAudio.PlaySound("FirstEncounter");
		}
		
		public override void Exit()
		{
			base.Exit();

			JumpIntoCombat();
		}

		private void JumpIntoCombat()
		{
			if (_jumpIntoCombat)
			{
				// The flag is cleared before pushing so that one arming leads to exactly one
				// combat.
				_jumpIntoCombat = false;
				Game.GetGameStateStack.PushState(GameStateStack.State.Combat);
			}
		}

	}
}
