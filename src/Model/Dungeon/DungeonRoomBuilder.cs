using System.Collections.Generic;
using MathExtension;
using Tools.LevelGenerator;

namespace Model.Dungeon
{
	/// <summary>
	/// One room about to be placed: its definition's current grids (indexed [y][x]), its size
	/// (grid width and height minus one, so the room spans Start to Start + Size inclusive), and
	/// its connection points: door marks ('d', 'D', 'x', 'X') on the grid's edge, relative to the
	/// room, facing out of the edge they sit on.
	/// </summary>
	public class DungeonRoomBuilder
	{
		private DungeonRoomDefinition _definition;
		private string[] _maptile;
		private string[] _layout;
		private string[] _rotation;
		private List<AnchorPoint> _anchors = new List<AnchorPoint>();
		private int2 _size;
		private int2 _start;

		public DungeonRoomBuilder(DungeonRoomDefinition definition)
		{
			_definition = definition;
			ReadLayout();
		}

		public DungeonRoomDefinition GetRoomDefinition
		{
			get { return _definition; }
		}

		public List<AnchorPoint> GetAnchorList
		{
			get { return _anchors; }
		}

		public int2 Size
		{
			get { return _size; }
		}

		public int2 Start
		{
			get { return _start; }
			set { _start = value; }
		}

		public string[] GetMaptile
		{
			get { return _maptile; }
		}

		public string[] GetLayout
		{
			get { return _layout; }
		}

		public string[] GetRotation
		{
			get { return _rotation; }
		}

		/// <summary>
		/// Lets the definition's expander stretch the room (chance in 100) and reads the result.
		/// </summary>
		public void ExpandLayout(RandomExt random, int chance)
		{
			_definition._layoutexpander.Expand(random, chance);
			ReadLayout();
		}

		private void ReadLayout()
		{
			Dictionary<string, string[]> grids = _definition._layoutexpander.Current;
			_maptile = grids["maptile"];
			_layout = grids["layout"];
			_rotation = grids["rotation"];
			int width = _maptile[0].Length;
			int height = _maptile.Length;
			_size = new int2(width - 1, height - 1);
			_anchors.Clear();
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					bool edgeX = (x == 0 || x == width - 1);
					bool edgeY = (y == 0 || y == height - 1);
					char mark = _maptile[y][x];
					if (edgeX == edgeY || "dDxX".IndexOf(mark) < 0)
					{
						continue;
					}
					int2.DirectionName direction = edgeX ? (x == 0 ? int2.DirectionName.W : int2.DirectionName.E)
						: (y == 0 ? int2.DirectionName.S : int2.DirectionName.N);
					_anchors.Add(new AnchorPoint(new int2(x, y), direction, 50, null));
				}
			}
		}
	}
}
