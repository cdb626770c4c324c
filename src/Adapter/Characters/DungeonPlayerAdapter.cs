/*
 * Adapts the local player's character. It hides the health bar, marks the view as the player and
 * sets the view range to 15. Every visibility update then clears and redraws the field of view on
 * the floor's visibility map. Instead of a spawn effect, creation sets the character's age to 2.
 * Two nearest-enemy searches scan the floor's visible, solid, non-player characters by squared
 * distance.
 */
using Core;
using Model;
using Model.Dungeon;
using Model.RPG.Characters;
using Model.RPG.Characters.Skills;
using View;
using MathExtension;
using Adapter;
using Adapter.Floors;
using View.Characters;
using View.Dungeon;
using UnityEngine;

namespace Adapter.Characters
{
	public class DungeonPlayerAdapter : DungeonCharacterAdapter
	{
	
		public DungeonPlayerAdapter (DungeonCharacter dungeonCharacter) : base(dungeonCharacter)
		{
			this.GetDungeonView.HideHealthStatus();
			this.GetDungeonView._isPlayer = true;
			// Overrides any view range that was set earlier, also for the field of view the base
			// constructor drew.
			dungeonCharacter._viewRange = 15;
			this.UpdateVisibility();
			// Player moves also notify the on-screen player stats.
			dungeonCharacter.HandleDungeonCharacterMove += Game.Instance._guiPlayerStats.OnPlayerMove;
			
			if (!GetCharacter.HasStunningEffect())
				this.GetDungeonView.PlayIdle();
		}
	
		/// <summary>
		/// Intentionally empty, so the base class never updates a health bar for the player.
		/// </summary>
		public override void UpdateHealthStatus()
		{
			// No player healthstatus visible
		}
	
		public override void UpdateVisibility()
		{
			// The area around the previous position is cleared before the field of view is drawn
			// from the current position.
			this.ResetVisibility();
			
			DungeonFloorView floorView = Game.Instance.GetFloorAdapter._dungeonFloorView;
				floorView._visibilityColorMap.SetVisibilityFOV(this._dungeonCharacter._position, this._dungeonCharacter._viewRange);
			floorView._visibilityColorMap.UpdateVisibilityMap();
		}
	
		private void ResetVisibility()
		{
			DungeonFloorView floorView = Game.Instance.GetFloorAdapter._dungeonFloorView;
			// `_position - _delta` is the tile before the last move, for example (5,5) minus (1,0)
			// gives (4,5).
			floorView._visibilityColorMap.ResetVisibility(this._dungeonCharacter._position - this._dungeonCharacter._delta, this._dungeonCharacter._viewRange);
		}

		/// <summary>
		/// Stunned characters are skipped unless the skill's `IgnoreStunnedEnemies` is true. A
		/// positive skill distance limits range by squared length: distance 3 allows up to 9, so a
		/// target at squared length 10 is passed over. On ties the first match is kept.
		/// </summary>
		public DungeonCharacterAdapter GetNearestEnemy(DungeonSkill dskill)
		{
			DungeonCharacterAdapter enemy = null;
			int minimum = 0;
			int distance = dskill.GetDistance;
			int squaredDistance = distance * distance;
			bool noStuners = !dskill.IgnoreStunnedEnemies;
			DungeonFloorAdapter floorAdapter = MasterAdapter.FloorAdapter;
			foreach (DungeonCharacterAdapter character in floorAdapter.GetCharacters) {
				if (character == floorAdapter.GetPlayer || !character.GetCharacter.IsSolid)
					continue;
				if (noStuners && character.GetCharacter.HasStunningEffect())
					continue;
				
				if (MasterAdapter.FloorAdapter._dungeonFloorView._visibilityColorMap.IsVisibleAt(character.Position)) {
					int squaredLength = (this._dungeonCharacter._position - character.Position).SquareLength;
					if (enemy == null || squaredLength < minimum) {
						if (distance > 0 && squaredLength > squaredDistance)
							continue;
					
						enemy = character;
						minimum = squaredLength;
					}
				}
			}
			return enemy;
		}
	
		public override DungeonCharacterAdapter GetNearestEnemy()
		{
			DungeonCharacterAdapter enemy = null;
			int minimum = 0;
			DungeonFloorAdapter floorAdapter = MasterAdapter.FloorAdapter;
			foreach (DungeonCharacterAdapter character in floorAdapter.GetCharacters) {
				if (character == floorAdapter.GetPlayer || !character.GetCharacter.IsSolid)
					continue;
				
				if (MasterAdapter.FloorAdapter._dungeonFloorView._visibilityColorMap.IsVisibleAt(character.Position)) {
					int squaredLength = (this._dungeonCharacter._position - character.Position).SquareLength;
					if (enemy == null || squaredLength < minimum) {
						enemy = character;
						minimum = squaredLength;
					}
				}
			}
			return enemy;
		}

		/// <summary>
		/// Age 2 makes the player visible at once without the monster spawn effect.
		/// </summary>
		protected override void StartVFXOnCreateView() {
			this.GetDungeonCharacter._age = 2;
		}
	}
}
