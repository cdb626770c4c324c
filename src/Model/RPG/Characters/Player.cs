/*
 * Player character that adds genius points, a score, a freed-animal count and two skill lists to
 * the base Character. Quiz answers drive combat: Attacks deals normal or critical damage on a
 * correct answer. SetEnemyDead then awards experience, level-ups and score, and a surviving enemy
 * strikes back. Genius-point changes are relayed to HandleGeniuspointsChanged, removing a skill
 * resets the matching upgrade, and stats and score are formatted as tagged display text.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using Core;
using Events;
using MathExtension;
using Model.Quiz;
using Model.RPG.Characters.AttackAbilities;
using Model.RPG.Characters.Effects;
using Model.RPG.Characters.Skills;
using Model.RPG.Characters.Upgrades;
using Model.RPG.Characters.Values;
using Tools;
using View.VisualEffects;

namespace Model.RPG.Characters
{
	using Game = Core.Game;
	public class Player : Character
	{
		public enum ERemoveSkillPosition
		{
			First,
			Any,
			Last
		}

		public event CombatEventHandler HandleLevelUp;
		public event AttributePointsChangedDelegate HandleGeniuspointsChanged;

		private string										_name;
		private MathExtension.ValueClampMax					_geniusPoints = new ValueClampMax(0, 3);
		private int											_animalsFreed;
		private int											_currentScore;

		public List<AbstractSkill> _questionSkills = new List<AbstractSkill>();
		public List<AbstractSkill> _dungeonSkills = new List<AbstractSkill>();

		public Player(CharacterTemplate template) : base(template)
		{
			this.SetWasAttackFlag = false;
			// The maximum-changed and value-changed events of the genius points both funnel into
			// OnGeniuspointsChanged, which relays them to HandleGeniuspointsChanged.
			this.Geniuspoints.HandleMaximumChanged += OnGeniuspointsChanged;
			this.Geniuspoints.HandleValueChanged += OnGeniuspointsChanged;
			this.Hitpoints.HandleMaximumChanged += OnHitpointsChanged;
		}

		public ValueClampMax Geniuspoints
		{
			get { return _geniusPoints; }
		}

		public override string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public int AnimalsFreed
		{
			get { return _animalsFreed; }
		}

		public int Score
		{
			get { return _currentScore; }
		}

		internal void SetScoreAndAnimals(int score, int animals)
		{
			_currentScore	= score;
			_animalsFreed	= animals;
		}

		public void InvokeHandleGeniuspointsChanged()
		{
			// Raises the event with zero value and zero change, so listeners refresh from the
			// current genius points even though nothing changed.
			OnGeniuspointsChanged(0, 0);
		}

		private void OnGeniuspointsChanged(int value, int change)
		{
			if(HandleGeniuspointsChanged != null)
				HandleGeniuspointsChanged(this, value, change);
		}
		
		public override bool Attacks(Character other, QuizResult hitResult)
		{
			if(hitResult.didSucceed)
			{
				// Damage is critical when the answer timer is at or above the difficulty's
				// normal-damage percentage, and normal otherwise. With a threshold of 0.5, a timer
				// of 0.7 deals Damage._critical and 0.3 deals Damage._normal.
				int difficultyIndex				= Game.Instance._settings._difficultyIndex;
				float percentForNormalDamage	= Game.Instance._settings._difficultySettings[difficultyIndex]._percentNormalDamage;

				int damage = hitResult.questionTimer >= percentForNormalDamage ? Damage._critical : Damage._normal;

				other.Hitpoints.Add(-damage);
			}
			else
				other.InvokeBlock();

			// A wrong answer deals no damage and only triggers the enemy's block. The death check
			// runs after either outcome, and only a surviving enemy uses its attack ability back
			// on the player.
			bool killed = SetEnemyDead(other);
			if(!killed)
				other.UseAttackAbilityOnEnemy(this);

			return killed;
		}

		public AbstractSkill RemoveSkill(bool removeQuizSkill, ERemoveSkillPosition where)
		{
			var listToRemove = removeQuizSkill ? _questionSkills : _dungeonSkills;
			if(listToRemove.Count > 0)
			{
				// First keeps index 0. Any picks from 0 to Count - 1, because the integer
				// Random.Range excludes its upper bound.
				int index = 0;
				switch(where)
				{
					case ERemoveSkillPosition.Last:	index = listToRemove.Count - 1;			break;
					case ERemoveSkillPosition.Any:	index = UnityEngine.Random.Range(0, listToRemove.Count);	break;
				}

				AbstractSkill skill = listToRemove[index];
				// The first available upgrade holding this exact skill instance is re-initialised,
				// and the loop stops there.
				foreach(Upgrade upgrade in MasterManager.Upgrades.AvailableUpgrades)
				{
					if(upgrade.Skill == skill)
					{
						upgrade.Init();
						break;
					}
				}

				listToRemove.RemoveAt(index);
				return skill;
			}

			// Returns null when the chosen list is empty.
			return null;
		}

		public override bool SetEnemyDead(Character enemy)
		{
			bool isDead = base.SetEnemyDead(enemy);
			if(isDead)
			{
				// AddExperience returning true means a level was gained: Level rises by one and
				// HandleLevelUp fires.
				if(AddExperience(enemy.Experience._current))
				{
					++Level;
					LevelUp();
				}

				++_animalsFreed;
				int monsterMaxHitpoints = enemy.Hitpoints.Max;
				int currentFloor = Game.Instance.GetDungeonFloor._currentFloor;
				// Score gained is the enemy's maximum hitpoints times the current floor. An
				// 8-hitpoint enemy on floor 3 adds 24, and the same amount is passed to the score
				// data.
				int addScore = monsterMaxHitpoints * currentFloor;
				_currentScore += addScore;

				Game.GetScoreData.AnotherAnimalFreed(addScore);
			}

			return isDead;
		}

		private void LevelUp()
		{
			if(HandleLevelUp != null)
				HandleLevelUp(this, null);
		}

		public string GetBBCodeFromStats()
		{
			// Builds text with [b] bold tags and colour tags closed by [-]; the line labelled
			// Level shows the Floor value.
			string content = string.Empty;
			Damage damage = Damage;
			content += "[b]" + Name + "[/b]\n\n";

			content += "[aaaaaa]Level:[-]  [b]" + Floor;
			content += "[/b]\n";

			content += "[aaaaaa]Damage: [-]";
			content += "[b]" + damage._normal + "-" + damage._critical + "[/b]\n";

			content += "[aaaaaa]Hitpoints: [-]";
			content += "[b] " + Hitpoints.Current + "/" + Hitpoints.Max + " [/b]\n";

            content += "\n";
			content += "[aaaaaa]Experience:[-]  [b]" + Experience._current + "/" + Experience._max;
			content += "[-][/b]\n";
			
			return content;
		}

		public string GetScoreText()
		{
			string content = string.Empty;
			content += "Animals freed: .... " + _animalsFreed;
			content += "\nScore: ............ " + _currentScore;
			content += "\n\n";
			

			return content;
		}
	}
}
