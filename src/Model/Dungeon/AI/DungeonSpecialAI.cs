using MathExtension;

namespace Model.Dungeon.AI
{
	/// <summary>
	/// A scripted mover, from an AI id "special" followed by its steps (a room's obstacle adds
	/// them with "aix"): N, E, S, W step that way, F steps ahead, R turns right, anything else
	/// waits. The steps repeat; GetCurrentIndex is the next one (kept in saves).
	/// </summary>
	public class DungeonSpecialAI : DungeonBaseAI
	{
		public const string Prefix = "special";

		private string	_steps;
		private int		_index;

		public DungeonSpecialAI(string steps)
		{
			_steps = steps ?? string.Empty;
		}

		public int GetCurrentIndex
		{
			get { return _index; }
			set { _index = _steps.Length > 0 ? value % _steps.Length : 0; }
		}

		public override bool Apply(DungeonCharacter me, DungeonFloor floor)
		{
			if(_steps.Length == 0)
				return false;

			char step = char.ToUpper(_steps[_index]);
			_index = (_index + 1) % _steps.Length;

			int direction = "NESW".IndexOf(step);
			if(direction >= 0)
				return TryStep(me, floor, int2.Directions[direction]);
			if(step == 'F' && me._direction >= 0 && me._direction < 4)
				return TryStep(me, floor, int2.Directions[me._direction]);
			if(step == 'R')
				me.TurnIntoDirection((me._direction + 1) % 4);
			return false;
		}
	}
}
