using Events;
using MathExtension;
using Model.Quiz;
using Model.RPG.Characters.Effects;
using Model.RPG.Characters.Skills;
using Model.RPG.Characters.Values;
using Model.RPG.Items;
using System.Collections.Generic;

namespace Model.RPG.Characters
{
	/// <summary>
	/// A hero or monster: its own copy of the template's values (hitpoints, damage, experience,
	/// level, speed), its running effects, and the events its views listen to.
	/// </summary>
	public class Character
	{
		public delegate void AttachWeaponDelegate(Item oldWeapon, Item newWeapon);

		/// <summary>(character, change asked for, change made): a hit is negative, a block comes
		/// as a negative value with no change.</summary>
		public event AttributePointsChangedDelegate HandleHitpointsChanged;
		/// <summary>True for a distance attack.</summary>
		public event VoidBoolDelegate HandleAttack;
		public event AttachWeaponDelegate HandleAttachWeapon;

		public CharacterTemplate			_internalTemplate;
		public CharacterEffectDictionary	_effects = new CharacterEffectDictionary();

		/// <summary>
		/// Effects ticked once a round, each by CharacterEffectDictionary.ConsumeSpecialEffectValue.
		/// </summary>
		private static readonly string[] _roundEffects = { CharacterEffectFreeze.Name, CharacterEffectPoison.Name };

		private string						_name;
		private CharacterStats				_stats = new CharacterStats();
		private bool						_wasAttacked;

		public Character(CharacterTemplate template)
		{
			_internalTemplate = template;
			_stats.CopyFrom(template._attr);
			Name = template._attr._name;
			Hitpoints.HandleValueChanged += OnHitpointsChanged;
		}

		public virtual string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public string AssetID { get { return _internalTemplate._attr._assetID; } }

		public bool IsSolid { get { return _internalTemplate._attr._isSolid; } }

		/// <summary>Action points gained per round; 0.5 acts every second round.</summary>
		public float Speed { get { return _stats._speed; } }

		public ValueClampMax Hitpoints { get { return _stats._hitpoints; } }

		public Damage Damage { get { return _stats._damage; } }

		/// <summary>For a monster, what it gives its killer.</summary>
		public Experience Experience { get { return _stats._experience; } }

		public int Level
		{
			get { return _stats._level; }
			set { _stats._level = value; }
		}

		/// <summary>The first floor the template appears on.</summary>
		public int Floor { get { return _internalTemplate._attr._floor; } }

		/// <summary>New quiz cards this character brings into a fight.</summary>
		public int AddQuestions { get { return _stats._addQuestions; } }

		public List<AbstractSkill> TemplateQuizSkills { get { return _internalTemplate._attr._quizSkills; } }

		/// <summary>
		/// Takes over saved values; the hitpoint object itself stays, so its listeners keep
		/// hearing it.
		/// </summary>
		public void SetCharacterStats(CharacterStats stats)
		{
			_stats.CopyFrom(stats);
		}

		public bool IsDefeated()
		{
			return Hitpoints.Current <= 0;
		}

		/// <summary>Frozen or asleep: the character skips its actions.</summary>
		public bool HasStunningEffect()
		{
			return _effects.HasEffect(CharacterEffectFreeze.Name);
		}

		/// <summary>Ticks each running effect once; an expired one is removed.</summary>
		public void ApplyEffects()
		{
			foreach(string effect in _roundEffects)
			{
				if(_effects.HasEffect(effect))
					_effects.ConsumeSpecialEffectValue(effect, this);
			}
		}

		/// <summary>
		/// A character marked as attacked skips its next action; monsters are cleared at the end of
		/// each enemy turn.
		/// </summary>
		public bool WasAttacked()
		{
			return _wasAttacked;
		}

		public void SetWasAttacked()
		{
			_wasAttacked = true;
		}

		public void ClearWasAttacked()
		{
			_wasAttacked = false;
		}

		public bool SetWasAttackFlag
		{
			set { _wasAttacked = value; }
		}

		/// <summary>
		/// A monster's strike: a hit takes its normal damage, a miss is blocked. Returns true when
		/// the other was defeated.
		/// </summary>
		public virtual bool Attacks(Character other, QuizResult hitResult)
		{
			if(hitResult.didSucceed)
				other.Hitpoints.Add(-Damage._normal);
			else
				other.InvokeBlock();

			return SetEnemyDead(other);
		}

		/// <summary>
		/// True when the enemy is defeated; the player adds the rewards.
		/// </summary>
		public virtual bool SetEnemyDead(Character enemy)
		{
			return enemy.IsDefeated();
		}

		/// <summary>
		/// The template's ability answers a blow it survived, unless the character is stunned.
		/// </summary>
		public void UseAttackAbilityOnEnemy(Character enemy)
		{
			var ability = _internalTemplate._attr._attackAbility;
			if(ability != null && !IsDefeated() && !HasStunningEffect())
				ability.Apply(this, enemy);
		}

		public void InvokeAttack(bool distance)
		{
			if(HandleAttack != null)
				HandleAttack(distance);
		}

		/// <summary>A blow that does no harm: a negative value with no change.</summary>
		public void InvokeBlock()
		{
			OnHitpointsChanged(-1, 0);
		}

		/// <summary>
		/// Raises the maximum once the experience reaches it; returns true then.
		/// </summary>
		protected bool AddExperience(int value)
		{
			return Experience.UpgradeOnIncrease(value);
		}

		protected void OnHitpointsChanged(int value, int change)
		{
			if(HandleHitpointsChanged != null)
				HandleHitpointsChanged(this, value, change);
		}

		public override string ToString()
		{
			return "[Character:" + Name + " " + Hitpoints + "]";
		}
	}
}
