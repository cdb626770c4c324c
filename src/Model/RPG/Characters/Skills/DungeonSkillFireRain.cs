/*
 * Fire-rain dungeon skill that pays its genius-point cost, then fills every hit slot of a pooled
 * RainFireEffect with a tile and a damage value inside the caster's room. With the default
 * _monstersHit the tiles are random, and only the victim's tile takes damage. Otherwise monsters
 * on the floor are targeted first, and leftover slots get random tiles. Upgrades alternate between
 * more targets and more damage.
 */
using Adapter.Floors;
using Model.Dungeon;
using Core;
using System;
using System.Collections.Generic;
using MathExtension;
using UnityEngine;
using View.VisualEffects;

namespace Model.RPG.Characters.Skills
{
	using Game = Core.Game;
	public class DungeonSkillFireRain : DungeonSkill, ISkillInt1, ISkillInt2
	{
		/// <summary>
		/// Value of _monstersHit that selects random tiles. GetInt2 adds one to it, so this mode
		/// shows as 0.
		/// </summary>
		public const int						AppliedFromMonsters = -1;

		private int								_damage;
		private int								_distance;
		private int								_monstersHit;

		public DungeonSkillFireRain()
		{
			_damage = 1;
			_distance = 5;
			_monstersHit = AppliedFromMonsters;
		}

		public DungeonSkillFireRain(int gpCost, int damage, int distance, int monstersHit)
		{
			_gpCost = gpCost;
			_damage = damage;
			_distance = distance;
			_monstersHit = monstersHit;
			_upgradeCount = 0;
		}

		public override string AssetName
		{
			get { return "DSFireRain"; }
		}

		public int GetInt1
		{
			get { return _damage; }
		}

		public int SetInt1
		{
			set { _damage = value; }
		}

		public int GetInt2
		{
			// Shown as one more than the stored value; SetInt2 subtracts one, so the two stay
			// inverse.
			get { return _monstersHit + 1; }
		}

		public int SetInt2
		{
			set { _monstersHit = value - 1; }
		}

		public override int GetDistance
		{
			get { return _distance; }
		}

		public override DungeonSkill.ApplyResult Apply(DungeonCharacter agentDC, DungeonCharacter victimDC)
		{
			// The cost is checked and paid before any tile is chosen. With too few points nothing
			// happens and Failed is returned.
			if(_gpCost > 0)
			{
				Player player = (Player)agentDC._character;
				if(player.Geniuspoints.Current < _gpCost)
					return DungeonSkill.ApplyResult.Failed;

				player.Geniuspoints.Add(-_gpCost);
			}

			GameObject visualObject = Game.Instance._visualEffectPool.GetGraphicAssetByID(AssetName);
			RainFireEffect rainEffect = visualObject.GetComponent<RainFireEffect>();
			rainEffect.InitChlidren();
			rainEffect._directionVar = _distance;

			DungeonFloorAdapter floorAdapter	= Game.Instance.GetFloorAdapter;
			DungeonFloor floor					= floorAdapter._dungeonFloor;
			int roomIndex = floor.GetRoomIndex(agentDC._position);
			DungeonRoom room = floor.GetRooms[roomIndex];

			// Tiles are kept off the room's border. A room at (10, 4) of size (6, 5) gives offset
			// (11, 5) and max (5, 4), so positions fall in x 11..15 and y 5..8.
			Vector2 max = new Vector2(room._size.x, room._size.y) - Vector2.one;		// every room has one tile of white space
			Vector2 offset = new Vector2(room._position.x, room._position.y) + Vector2.one;

			RainFireEffect.PositionDamage pD = new RainFireEffect.PositionDamage();

			if(_monstersHit == AppliedFromMonsters)		// random
			{
				for(int i = 0; i < rainEffect._hitPositions.Length; ++i)
				{
					// insideUnitCircle components lie between -1 and 1, so 0.5 * (max + max * u)
					// lies between 0 and max on each axis.
					Vector2 pos = (offset + 0.5f * (max + Vector2.Scale(max, UnityEngine.Random.insideUnitCircle)));
					pD.position = new int2(Mathf.FloorToInt(pos.x), Mathf.FloorToInt(pos.y));	// keep in room
					// In random mode, damage lands only on a slot that happens to fall on the
					// victim's tile.
					pD.damage = (victimDC != null && victimDC._position == pD.position) ? _damage : 0;
					rainEffect._hitPositions[i] = pD;
				}
			}
			else		// monster stuff
			{
				DungeonCharacter.List monsters = floor.GetBeasts;
				// The target count is 0 to _monstersHit - 1, plus one more with a 75% chance. For
				// _monstersHit 2 that gives 0, 1 or 2, which is then capped at the monster count.
				int amount = UnityEngine.Random.Range(0, _monstersHit) + (UnityEngine.Random.Range(0, 100) < 75 ? 1 : 0);	// includes the guy which is used in the dungeon skill
				amount = Mathf.Min(amount, monsters.Count);

				// perms supplies the monster index for each target in turn.
				List<int> perms = MathTools.CreateRandomPermutation(monsters.Count);

				// With no monsters the counter starts at amount, so no slot looks up a monster.
				int monsterTargetCounter = monsters.Count > 0 ? 0 : amount;
				for(int j = 0; j < rainEffect._hitPositions.Length; ++j)	// every slot has to be filled
				{
					bool hasMorePeopleToHit = monsterTargetCounter < amount;
					int randomCharacterIndex = hasMorePeopleToHit ? perms[monsterTargetCounter] : amount;

					// Non-solid monsters are skipped, each one using up a target. A 25% chance
					// stops the skipping, and that monster's tile is targeted anyway.
					while(hasMorePeopleToHit && monsters[randomCharacterIndex]._character.IsSolid == false)
					{
						if(UnityEngine.Random.Range(0, 100) < 25)		// 25% chance to end the End for one tile
							break;

						monsterTargetCounter++;
						hasMorePeopleToHit = monsterTargetCounter < amount;
						randomCharacterIndex = hasMorePeopleToHit ? perms[monsterTargetCounter] : amount;
					}

					// Each slot takes one target; once the targets run out, the remaining slots
					// get random room tiles.
					if(hasMorePeopleToHit)
						pD.position = monsters[randomCharacterIndex]._position;
					else
					{
						Vector2 pos = (offset + 0.5f * (max + Vector2.Scale(max, UnityEngine.Random.insideUnitCircle)));
						pD.position = new int2(Mathf.FloorToInt(pos.x), Mathf.FloorToInt(pos.y));
					}

					// In this mode every tile deals damage except the caster's own.
					pD.damage = (agentDC._position == pD.position) ? 0 : _damage;
					rainEffect._hitPositions[j] = pD;

					++monsterTargetCounter;
				}
			}

			Game.Instance._gameCamera.ShakeCamera();

			MasterAudio.PlaySound("DungeonSkillFireRain");

			return DungeonSkill.ApplyResult.HitMonster;
		}

		public override void Upgrade()
		{
			// The parity check comes before IncGPCostEveryTwo raises the counter. Starting at 0,
			// the first upgrade adds a target, and the second adds damage and one point of cost.
			if((_upgradeCount & 1) == 1)
				_damage++;
			else
				_monstersHit++;

			IncGPCostEveryTwo();
		}

		public override string InfoString()
		{
			return "-" + _damage + " " + InfoFormat(_damage);
		}

		public override string UpgradeInfoString(bool upgrade)
		{
			DungeonSkillFireRain toUpgrade = this;
			if(upgrade)
			{
				// The preview is built on a copy with the same values and counter, so upgrading it
				// leaves this skill as it is.
				toUpgrade = new DungeonSkillFireRain(_gpCost, _damage, _distance, _monstersHit);
				toUpgrade._upgradeCount = _upgradeCount;
				toUpgrade.Upgrade();
			}

			return UpgradeInfoStringFormatter(upgrade, this, toUpgrade);
		}
	}
}
