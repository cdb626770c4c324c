/*
 * Ties a game character to a dungeon cell and runs its action economy and AI. RestoreSpeedRound
 * adds Speed (1 when stunned) to a fractional counter, HasRoundsLeft spends whole points, and
 * FinishSpeedRound drops them. A wait flag, read through HasNotFinishedRound, is set while whole
 * points remain and cleared when the move-finished event fires. NextRound ages the character and
 * decides whether it may act; AdvanceAI tries the attack AI before the movement AI, and the Invoke
 * methods raise events for listeners.
 */
using UnityEngine;

namespace Model.Dungeon
{
	public class DungeonCharacter
	{
		public Events.VoidBoolDelegate HandleDungeonCharacterTurn;
		public Events.VoidVoidDelegate HandleDungeonCharacterMove;
		public Events.VoidVoidDelegate HandleDungeonCharacterMoveFinished;
		public Events.VoidVoidDelegate HandleDungeonCharacterRemoved;
		public Events.VoidVoidDelegate HandleDungeonCharacterRoundStart;
		public Events.VoidVoidDelegate HandleDungeonCharacterSteal;

		public Model.RPG.Characters.Character _character;
		public MathExtension.int2 _position;
		public int _direction = 8;
		public int _viewRange = 6;
		public MathExtension.int2 _delta;
		public int _refCount;
		public bool _alive = true;
		public int _age;

		protected Model.Dungeon.AI.DungeonBaseAI _movementAI = new Model.Dungeon.AI.DungeonBaseAI();
		protected Model.Dungeon.AI.Attack.DungeonBaseAttack _attackAI = new Model.Dungeon.AI.Attack.DungeonBaseAttack();
		private float _round;
		private bool _waitForSpeedRoundAnimFinished;

		public DungeonCharacter(Model.RPG.Characters.Character character, MathExtension.int2 position)
		{
			_character = character;
			_position = position;
			// This ties the wait flag to the move-finished event; the parameterless constructor
			// skips it and leaves _character null.
			HandleDungeonCharacterMoveFinished += OnRoundFinished;
		}

		internal DungeonCharacter() { }

		public float Round { get { return _round; } }

		public Model.Dungeon.AI.DungeonBaseAI MovementAI { get { return _movementAI; } set { _movementAI = value; } }

		public Model.Dungeon.AI.Attack.DungeonBaseAttack AttackAI { get { return _attackAI; } set { _attackAI = value; } }

		public void RestoreSpeedRound()
		{
			// For example, Speed 2.5 gives 2.5; two HasRoundsLeft calls leave 0.5, and the next
			// restore makes 3.
			_round += _character.HasStunningEffect() ? 1 : _character.Speed;
			_waitForSpeedRoundAnimFinished = false;
		}

		public bool HasNotFinishedRound()
		{
			return _waitForSpeedRoundAnimFinished;
		}

		/// <summary>
		/// Uses up one action point if at least one is whole; the fraction that remains carries
		/// over. With a whole point still left, the character waits for this action's animation.
		/// </summary>
		public bool HasRoundsLeft()
		{
			if (_round >= 1) {
				_round--;
				if (_round >= 1)
					_waitForSpeedRoundAnimFinished = true;
				return true;
			}
			return false;
		}

		public void FinishSpeedRound()
		{
			// Keeps only the fraction below 1, so 2.5 becomes 0.5.
			while (_round >= 1)
				_round--;
			_waitForSpeedRoundAnimFinished = false;
		}

		private void OnRoundFinished()
		{
			_waitForSpeedRoundAnimFinished = false;
		}

		public bool NextRound()
		{
			// _age rises on every call, including rounds where the character cannot act.
			_age++;

			// True when the character may act: it is past its first round, not stunned, not
			// attacked and not defeated.
			var canAct = _age > 1 && !_character.HasStunningEffect()
				&& !_character.WasAttacked() && !_character.IsDefeated();
			_character.ApplyEffects();
			_movementAI.PrepareStep(this);
			Events.Helper.InvokeIfExists(HandleDungeonCharacterRoundStart);

			if (!canAct)
			{
				// A blocked character loses its whole points but keeps the fraction.
				FinishSpeedRound();
				return false;
			}
			return true;
		}

		public bool IsOnNeighbourFieldTo(DungeonCharacter other)
		{
			// Only the four orthogonal neighbours count; diagonal cells return false.
			if (_position.x == other._position.x) // Same column
				return Mathf.Abs(_position.y - other._position.y) == 1;
			if (_position.y == other._position.y) // Same row
				return Mathf.Abs(_position.x - other._position.x) == 1;
			return false;
		}

		public void AdvanceAI()
		{
			// A successful attack clears the wait flag directly. Otherwise movement runs, and if
			// the movement AI returns false the move-finished event is raised here, so the flag
			// still clears.
			if (!DoAttackAI())
				DoMovementAI();
			else
				_waitForSpeedRoundAnimFinished = false;
		}

		private bool DoAttackAI()
		{
			return _attackAI.Apply(this, DungeonFloor.GetInstance);
		}

		private void DoMovementAI()
		{
			if (!_movementAI.Apply(this, DungeonFloor.GetInstance))
				HandleDungeonCharacterMoveFinished();
		}

		public void InvokeTurn(bool immediate)
		{
			// The delegate is called directly, so this and the other Invoke methods throw
			// NullReferenceException when no handler is attached.
			HandleDungeonCharacterTurn(immediate);
		}

		public void InvokeMove()
		{
			HandleDungeonCharacterMove();
		}

		public void InvokeRemoved()
		{
			HandleDungeonCharacterRemoved();
		}

		public void InvokeSteal()
		{
			HandleDungeonCharacterSteal();
		}

		public void Unref(DungeonCharacter deadc)
		{
			_movementAI.UnsetAimIfReferenced(deadc);
			_attackAI.UnsetAimIfReferenced(deadc);
		}

		public void RemoveRefs()
		{
			_attackAI.SetAim(null);
			_movementAI.SetAim(null);
		}

		public bool IsInLineOfSight(MathExtension.int2 position)
		{
			// Same row or same column at any distance; neither walls nor _viewRange are checked.
			return _position.x == position.x || _position.y == position.y;
		}

		public bool RotateFaceToEnemy(DungeonCharacter enemy, out bool rangeAttack)
		{
			// The sign of the offset is looked up in Directions. An enemy 3 cells away along y
			// gives (0,3) and sign (0,1), and rangeAttack is true because the offset is not a
			// single step.
			MathExtension.int2 position = enemy._position - _position;
			MathExtension.int2 uposition = position.Sign();
			int dirNum = System.Array.IndexOf<MathExtension.int2>(MathExtension.int2.Directions, uposition);
			if (dirNum >= 0) {
				TurnIntoDirection(dirNum, true);
				rangeAttack = uposition != position;
				return true;
			}
			rangeAttack = false;
			return false;
		}

		public void TurnIntoDirection(int direction, bool immediate = false)
		{
			_direction = direction;
			InvokeTurn(immediate);
		}

		public override string ToString()
		{
			return string.Format("[DungeonCharacter:{0} {1}]", _character.Name, _position);
		}

		public class List : System.Collections.Generic.List<DungeonCharacter>
		{
			public List() { }

			public override string ToString()
			{
				return Count + " (" + Capacity + ")";
			}
		}
	}
}
