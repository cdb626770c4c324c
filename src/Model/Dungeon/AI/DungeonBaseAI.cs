using MathExtension;

namespace Model.Dungeon.AI
{
	/// <summary>
	/// How a monster moves. This one steps toward its aim (the hero, set once the monster shows)
	/// while the aim is within the monster's view range: one cell a round along the longer axis,
	/// the other axis when that is blocked, and stands still next to its aim. With _canMove off it
	/// never moves.
	/// </summary>
	public class DungeonBaseAI
	{
		public bool _canMove = true;
		protected DungeonCharacter _aim;

		/// <summary>
		/// Counts the reference on the aim (_refCount), so a removed character is unset here.
		/// </summary>
		public void SetAim(DungeonCharacter aim)
		{
			if(_aim != null && _aim._refCount > 0)
				_aim._refCount--;
			_aim = aim;
			if(_aim != null)
				_aim._refCount++;
		}

		public void UnsetAimIfReferenced(DungeonCharacter character)
		{
			if(_aim == character)
				SetAim(null);
		}

		/// <summary>
		/// Called every round before the character may act, also while it is stunned.
		/// </summary>
		public virtual void PrepareStep(DungeonCharacter me)
		{
		}

		/// <summary>
		/// True when a move was started (its view then reports the end of the move); false lets
		/// the caller finish the round at once.
		/// </summary>
		public virtual bool Apply(DungeonCharacter me, DungeonFloor floor)
		{
			if(!_canMove || !SeesAim(me) || me.IsOnNeighbourFieldTo(_aim))
				return false;

			int2 delta = _aim._position - me._position;
			int2 alongX = new int2(System.Math.Sign(delta.x), 0);
			int2 alongY = new int2(0, System.Math.Sign(delta.y));
			bool xFirst = System.Math.Abs(delta.x) >= System.Math.Abs(delta.y);

			return TryStep(me, floor, xFirst ? alongX : alongY) || TryStep(me, floor, xFirst ? alongY : alongX);
		}

		protected bool SeesAim(DungeonCharacter me)
		{
			if(_aim == null || !_aim._alive || _aim._character.IsDefeated())
				return false;
			return (_aim._position - me._position).SquareLength <= me._viewRange * me._viewRange;
		}

		/// <summary>
		/// One step onto a free floor cell without items and, for a solid character, without
		/// another solid one.
		/// </summary>
		protected static bool TryStep(DungeonCharacter me, DungeonFloor floor, int2 step)
		{
			int direction = System.Array.IndexOf(int2.Directions, step);
			if(direction < 0)
				return false;

			int2 target = me._position + step;
			if(!floor.FreePosition(target) || !floor.IsFloorPathAt(target) || floor.HasItemsAtPosition(target))
				return false;
			if(me._character.IsSolid && floor.HasCharacterAtPosition(target))
				return false;

			return floor.MoveCharacterIntoDirection(me, direction);
		}
	}
}
