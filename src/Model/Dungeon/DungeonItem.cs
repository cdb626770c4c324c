/*
 * Pairs an item model with the grid cell it lies on; DungeonFloor's per-cell and flat item
 * collections use the nested List type, and its ToString shows count and capacity.
 */
using UnityEngine;
using System.Collections.Generic;
using MathExtension;
using Model.RPG.Items;

namespace Model.Dungeon
{
	public class DungeonItem
	{
		public Item _item;
		public int2 _position;
		
		public DungeonItem (Item item, int2 position)
		{
			_item = item;
			_position = position;
		}
		
		public override string ToString ()
		{
			return string.Format ("[DungeonItem {0} {1}]", _item, _position);
		}

		public class List : System.Collections.Generic.List<DungeonItem>
		{
			public List () { }
			
			public override string ToString ()
			{
				return Count +" ("+Capacity+")";
			}
		}
	}

}
