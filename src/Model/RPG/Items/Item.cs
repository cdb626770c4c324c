using System.Collections.Generic;

namespace Model.RPG.Items {

	///
	/// Item in armory instance with instance values.
	///
	public class Item {
	
		//
		// Item Type
		//
		public enum ItemType {
			Unknown,
			MonsterChest,
			QuizChest
		}
	
		public ItemTemplate _template; //!< Instance of armory template
		/// <summary>
		/// Not set by the constructor, so a new item starts with count zero.
		/// </summary>
		public int _count; //!< Count of item, incremented with hte chance value.
		public int _level; //!< Level of item, increments with count.


		//
		// Collection of items
		//
		public class List : System.Collections.Generic.List<Item> {

			public List() : base() {}

			// String conversion.
			public override string ToString() {
				return Count + " (" + Capacity + ")";
			}
		}

		public Item(ItemTemplate template) {
			_template = template;
			// Level starts from the template, which defaults to 1 when the JSON has no "level"
			// key.
			_level = template._level; // defaults to template value, will increment
		}

		//
		// Accessors
		//
		public string AssetID { get { return _template._assetID; } }
		public string IconId { get { return _template._iconId; } }
		public string Name { get { return _template._name; } }
		public string Description { get { return _template._description; } }
		public Tools.Messages Messages { get { return _template._messages; } }

		public ItemType Type { get { return _template._type; } }
		public MathExtension.Range FloorRange { get { return _template._floorRange; } }
		public int Cards { get { return _template._cards; } }


		//
		// When item is picked up.
		//
		public delegate void ItemEventHandler(Item item);
		public event ItemEventHandler HandlePickUpItem;
		/// <summary>
		/// Does nothing when no handler is attached.
		/// </summary>
		public void InvokePickUpItem() {
			if( HandlePickUpItem != null ) {
				HandlePickUpItem( this );
			}
		}


		// to string
		public override string ToString() {
			return Name + " " + Type;
		}
	}

}
