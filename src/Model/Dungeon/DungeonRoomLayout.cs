using System.Collections.Generic;
using MathExtension;

namespace Model.Dungeon
{
	/// <summary>
	/// The character grids of one placed room ("maptile", "layout", "rotation", optional
	/// "floordeco" and "walldeco"), copied from the room definition's expander so the builder may
	/// change them without touching the definition. Row i of a grid is y = i.
	/// </summary>
	public class DungeonRoomLayout
	{
		public class LayoutMap : Tools.LevelGenerator.MapTemplate<char>
		{
			public LayoutMap(string[] rows)
				: base(rows[0].Length, rows.Length)
			{
				for (int y = 0; y < rows.Length; y++)
				{
					for (int x = 0; x < _width; x++)
					{
						SetCellValue(x, y, rows[y][x]);
					}
				}
			}

			protected override int ConvertValueToInt(char value)
			{
				return value;
			}

			protected override char ConvertIntToValue(int value)
			{
				return (char)value;
			}

			protected override bool CompareCellValue(int x, int y, char value)
			{
				return GetCellValue(x, y) == value;
			}
		}

		/// <summary>
		/// Holds a definition's grids and their current, possibly stretched, form. Expand may
		/// repeat the middle column and the middle row (each 1 to maxExpand more times, each with
		/// the given chance in 100) when that line holds no door, connection or stairs mark in
		/// "maptile"; all grids stretch alike. Rooms with obstacles should not expand, as obstacle
		/// positions do not move.
		/// </summary>
		public class Expander
		{
			private Dictionary<string, string[]> _grids;
			private Dictionary<string, string[]> _current;
			private int _maxExpand;

			public Expander(Dictionary<string, string[]> grids, int maxExpand)
			{
				_grids = grids;
				_current = grids;
				_maxExpand = maxExpand;
			}

			public Dictionary<string, string[]> Current
			{
				get { return _current; }
			}

			public void Expand(RandomExt random, int chance)
			{
				_current = _grids;
				if (_maxExpand <= 0 || chance <= 0)
				{
					return;
				}
				string[] maptile = _grids["maptile"];
				int column = maptile[0].Length / 2;
				int row = maptile.Length / 2;
				string columnText = string.Empty;
				foreach (string line in maptile)
				{
					columnText += line.Length > column ? line[column] : ' ';
				}
				int columns = IsPlain(columnText) && random.Next(100) < chance ? 1 + random.Next(_maxExpand) : 0;
				int rows = IsPlain(maptile[row]) && random.Next(100) < chance ? 1 + random.Next(_maxExpand) : 0;
				_current = new Dictionary<string, string[]>();
				foreach (KeyValuePair<string, string[]> grid in _grids)
				{
					List<string> lines = new List<string>();
					foreach (string line in grid.Value)
					{
						lines.Add(line.Length > column ? line.Insert(column, new string(line[column], columns)) : line);
					}
					for (int i = 0; i < rows && row < lines.Count; i++)
					{
						lines.Insert(row, lines[row]);
					}
					_current[grid.Key] = lines.ToArray();
				}
			}

			private static bool IsPlain(string line)
			{
				return line.IndexOfAny(new char[] { 'd', 'D', 'x', 'X', '<', '>' }) < 0;
			}
		}

		public string _name;
		private Dictionary<string, LayoutMap> _layouts = new Dictionary<string, LayoutMap>();

		public DungeonRoomLayout(Expander expander)
		{
			foreach (KeyValuePair<string, string[]> grid in expander.Current)
			{
				_layouts[grid.Key] = new LayoutMap(grid.Value);
			}
		}

		/// <summary>
		/// Throws KeyNotFoundException when the definition lacks the grid.
		/// </summary>
		public LayoutMap GetLayout(string name)
		{
			return _layouts[name];
		}

		public LayoutMap GetLayoutIfExist(string name)
		{
			LayoutMap layout;
			return _layouts.TryGetValue(name, out layout) ? layout : null;
		}
	}
}
