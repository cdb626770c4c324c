/*
 * Keeps a Color32 per map cell whose alpha channel encodes visibility, mirrored into a same-size
 * ARGB32 texture. ResetVisibility turns visible cells around a point into hidden ones.
 * SetVisibilityFOV casts fixed-point rays from a point toward the border of the range square,
 * lighting cells until a visibility-blocking tile. UpdateVisibilityMap copies _values to the
 * texture, so neither change shows there before that call.
 */
using MathExtension;
using UnityEngine;

namespace Tools.LevelGenerator
{
	public class Color32Map : MapTemplate<Color32>
	{
		public static class Visibility
		{
			// use alpha channel as visibility - at least with DynamicLight shader - use it this way 
			public static byte Visible = 0;
			public static byte Hidden = 120;
			/// <summary>
			/// Only alpha 255 counts as unknown in IsKnownAt, so hidden cells remain known.
			/// </summary>
			public static byte Unknown = 255;
		}
		
		/// <summary>
		/// Colour written into lit cells by the FOV lines; set in ClearValue.
		/// </summary>
		protected Color32 _backgroundColor;
		protected int _currentRange;
		protected Map _map;
		private Texture2D _visibilityTexture;

		public Color32Map(Map map) : base(map._width,map._height)
		{
			_map = map;
			_visibilityTexture = new Texture2D(map._width,map._height,TextureFormat.ARGB32,false);
		}
		
		public Texture2D GetVisibilityTexture {
			get{ return _visibilityTexture; }
		}

		public Color32 GetBackgroundColor {
			get{ return _backgroundColor; }
		}

		public bool IsVisibleAt(int2 position)
		{
			return GetCellValue(position.x,position.y).a == Visibility.Visible;
		}

		public bool IsKnownAt(int2 position)
		{
			return GetCellValue(position.x,position.y).a != Visibility.Unknown;
		}

		public void UpdateVisibilityMap()
		{
			_visibilityTexture.SetPixels32(_values);
			// Apply all SetPixel calls
			_visibilityTexture.Apply();
		}
		
		public void ResetVisibility(int2 p, int range)
		{
			int2 delta;
			// We avoid code duplication with a double for and some ifs
			delta.y = -range; while (delta.y <= range) {
				int y = p.y + delta.y;
				if (y >= 0 && y < _height) {
					// y becomes the row offset in the flat array, so x += y gives index x + y *
					// width; cells outside the grid are skipped.
					y *= _width;
					delta.x = -range; while (delta.x <= range) {
						int x = p.x + delta.x;
						if (x >= 0 && x < _width) {
							x += y;
							// only visible cells become hidden
							if (_values[x].a == Visibility.Visible) {
								_values[x].a = Visibility.Hidden;
							}
						}
						delta.x++;
					}
				}
				delta.y++;
			}
		}

		/// <summary>
		/// Hides the base method rather than overriding it, so a call through a base-typed
		/// reference clears the values without recording the background colour.
		/// </summary>
		public new void ClearValue(Color32 clear)
		{
			_backgroundColor = clear;
			base.ClearValue(clear);
		}		
		
		public void SetVisibilityFOV(int2 p, int range)
		{
			// The radius check in the line helpers reads _currentRange, so it is set before any
			// ray; range must be at least 1, since with 0 the line step divides by zero.
			_currentRange = range;
			int y;
			// copy from: http://www.roguebasin.com/index.php?title=C_Implementation_of_Fast_Octant_Algorithm_For_FOV
			for (y = -range; y <= range; y++) 
			{
				int2 s,e;
				s.x = p.x - range;
				s.y = p.y + y;
				e.x = p.x + range;
				e.y = s.y;
				SetVisibilityFOVLineX(p, s);
				SetVisibilityFOVLineX(p, e);
			}
			for (y = -range; y <= range; y++) 
			{
				int2 s,e;
				s.x = p.x + y;
				s.y = p.y - range;
				e.x = s.x;
				e.y = p.y + range;
				SetVisibilityFOVLineY(p, s);
				SetVisibilityFOVLineY(p, e);
			}
		}

		

		protected void SetVisibilityFOVLineX(int2 s, int2 e)
		{
			// 16.16 fixed-point slope: from (10,10) toward (15,12) dxi is 65536*2/5 = 26214, so y
			// rises by one roughly every 2.5 columns.
			int dxi = ((1 << 16) * (e.y - s.y)) / Mathf.Abs(e.x - s.x);
			int dy = s.y << 16;
			int y = s.y;
			int sdx = e.x - s.x < 0 ? -1 : 1;
			int pos = y * _width;
			for (int x = s.x; x != e.x; x += sdx) {
				// avoid double for and use 1-dimensional arrays 
				
				if ((s - new int2(x,y)).SquareLength < _currentRange * _currentRange) {
					_values[ pos + x ] = _backgroundColor;
					_values[ pos + x ].a = Visibility.Visible;
					if (Map.IsVisibiltyBlockingAt(_map, x, y)) {
						// A blocking tile is itself lit, and the origin never stops the ray even
						// when it blocks.
						if (x != s.x || y != s.y) {
							return;
						}
					}
					
					dy += dxi;
					int yy = dy >> 16;
					if (yy != y) {
						y = yy;
					}
					pos = y * _width;
				}
			}
		}

		protected void SetVisibilityFOVLineY(int2 s, int2 e)
		{
			// Column-wise twin of SetVisibilityFOVLineX: here x runs over rows and y over columns,
			// and pos moves one row per iteration.
			int dxi = ((1 << 16) * (e.x - s.x)) / Mathf.Abs(e.y - s.y);
			int dy = s.x << 16;
			int y = s.x;
			int sdx = e.y - s.y < 0 ? -1 : 1;
			int pstep = sdx < 0 ? -_width : _width;
			int pos = s.y * _width;
			for (int x = s.y; x != e.y; x += sdx) {
				// avoid double for and use 1-dimensional arrays 
				
				if ((s - new int2(y,x)).SquareLength < _currentRange * _currentRange) {
					_values[ pos + y ] = _backgroundColor;
					_values[ pos + y ].a = Visibility.Visible;
					if (Map.IsVisibiltyBlockingAt(_map, y, x)) {
						if (x != s.y || y != s.x) {
							return;
						}
					}
					dy += dxi;
					int yy = dy >> 16;
					if (yy != y) {
						y = yy;
					}
				}
				pos += pstep;
			}
		}

		protected override int ConvertValueToInt(Color32 value)
		{
			return Convert.Color32ToInt(value);
		}

		protected override Color32 ConvertIntToValue(int value)
		{
			return Convert.IntToColor32(value);
		}

		protected override bool CompareCellValue(int x, int y, Color32 value)
		{
			Color32 col = GetCellValue(x,y);
			return col.a == value.a && col.r == value.r && col.g == value.g && col.b == value.b;
		}
	}
}
