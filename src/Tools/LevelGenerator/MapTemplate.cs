using System.Collections.Generic;
using MathExtension;

namespace Tools.LevelGenerator
{
	/// <summary>
	/// A grid of values kept row by row (index y * width + x). Reads outside the grid give the
	/// default value and writes there are ignored.
	/// </summary>
	public abstract class MapTemplate<T>
	{
		public int _width;
		public int _height;
		public T[] _values;

		public MapTemplate(int width, int height)
		{
			_width = width;
			_height = height;
			_values = new T[width * height];
		}

		public T GetCellValue(int x, int y)
		{
			return IsInside(x, y) ? _values[y * _width + x] : default(T);
		}

		public T GetCellValue(int2 position)
		{
			return GetCellValue(position.x, position.y);
		}

		public void SetCellValue(int x, int y, T value)
		{
			if (IsInside(x, y))
			{
				_values[y * _width + x] = value;
			}
		}

		public void SetCellValue(int2 position, T value)
		{
			SetCellValue(position.x, position.y, value);
		}

		public void ClearValue(T value)
		{
			for (int i = 0; i < _values.Length; i++)
			{
				_values[i] = value;
			}
		}

		/// <summary>
		/// Stores the grid run by run: each entry is (number of equal cells in a row, value as
		/// int), in cell order. The list is replaced.
		/// </summary>
		public void MapToIntList(ref List<int2> list)
		{
			list = new List<int2>();
			int i = 0;
			while (i < _values.Length)
			{
				T value = _values[i];
				int run = 1;
				while (i + run < _values.Length && CompareCellValue((i + run) % _width, (i + run) / _width, value))
				{
					run++;
				}
				list.Add(new int2(run, ConvertValueToInt(value)));
				i += run;
			}
		}

		/// <summary>
		/// The reverse of MapToIntList; runs beyond the grid are cut off.
		/// </summary>
		public void IntListToMap(List<int2> list)
		{
			int i = 0;
			foreach (int2 run in list)
			{
				T value = ConvertIntToValue(run.y);
				for (int n = 0; n < run.x && i < _values.Length; n++, i++)
				{
					_values[i] = value;
				}
			}
		}

		protected abstract int ConvertValueToInt(T value);

		protected abstract T ConvertIntToValue(int value);

		protected abstract bool CompareCellValue(int x, int y, T value);

		private bool IsInside(int x, int y)
		{
			return x >= 0 && y >= 0 && x < _width && y < _height;
		}
	}
}
