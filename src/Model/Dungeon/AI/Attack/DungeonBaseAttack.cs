using MathExtension;
using Model.Quiz;

namespace Model.Dungeon.AI.Attack
{
	/// <summary>
	/// How a monster attacks its aim (the hero), from the template's "attack" id:
	/// "melee" (also empty or unknown) strikes a neighbour; "distance" or "distance:EFFECT" also
	/// shoots along a clear straight line within view range (the effect, a projectile, defaults to
	/// SwordBlueFireTrail); "touch" strikes at once whoever shares its cell (for non-solid
	/// obstacles); "none" never attacks. A strike always hits; the hero's damage comes from the
	/// monster's normal damage. The aim is kept as DungeonBaseAI keeps it.
	/// </summary>
	public class DungeonBaseAttack : DungeonBaseAI
	{
		public enum Kind
		{
			None,
			Melee,
			Distance,
			Touch
		}

		public const string DefaultProjectile = "SwordBlueFireTrail";

		public Kind		_kind = Kind.Melee;
		public string	_projectile = DefaultProjectile;

		public static DungeonBaseAttack Create(string attackId)
		{
			DungeonBaseAttack attack = new DungeonBaseAttack();
			string[] parts = (attackId ?? string.Empty).Trim().Split(':');
			switch(parts[0].ToLower())
			{
				case "none":		attack._kind = Kind.None;		break;
				case "distance":	attack._kind = Kind.Distance;	break;
				case "touch":		attack._kind = Kind.Touch;		break;
			}
			if(parts.Length > 1 && parts[1].Length > 0)
				attack._projectile = parts[1];
			return attack;
		}

		/// <summary>
		/// True when an attack was started; the explore state lands it.
		/// </summary>
		public override bool Apply(DungeonCharacter me, DungeonFloor floor)
		{
			if(_kind == Kind.None || _aim == null || !_aim._alive || _aim._character.IsDefeated())
				return false;

			QuizResult hit = new QuizResult();
			hit.didSucceed = true;
			hit.questionTimer = 0f;
			GameState.GameStateExplore explore = ExploreState;

			if(_kind == Kind.Touch)
			{
				if(me._position != _aim._position)
					return false;
				explore.StartImmediateAttack(me, _aim, hit);
				return true;
			}

			bool range;
			if(me.IsOnNeighbourFieldTo(_aim))
			{
				me.RotateFaceToEnemy(_aim, out range);
				explore.StartAttack(me, _aim, hit);
				return true;
			}

			if(_kind == Kind.Distance && HasClearShot(me, floor) && me.RotateFaceToEnemy(_aim, out range))
			{
				explore.StartDistanceAttack(_projectile, me, _aim, hit);
				return true;
			}
			return false;
		}

		/// <summary>
		/// In a straight line, within view range, nothing but floor between.
		/// </summary>
		protected bool HasClearShot(DungeonCharacter me, DungeonFloor floor)
		{
			int2 delta = _aim._position - me._position;
			if((delta.x != 0 && delta.y != 0) || delta.AbsLength > me._viewRange)
				return false;

			int2 step = delta.Sign();
			for(int2 position = me._position + step; position != _aim._position; position += step)
			{
				if(!floor.IsFloorPathAt(position) || floor.HasCharacterAtPosition(position))
					return false;
			}
			return true;
		}

		/// <summary>The explore state that runs the turns: the tutorial's while it runs.</summary>
		protected static GameState.GameStateExplore ExploreState
		{
			get
			{
				var states = GameState.GameStateStack.State;
				return Core.Game.Instance.IsInTutorialMode ? states.Tutorial : states.Explore;
			}
		}
	}
}
