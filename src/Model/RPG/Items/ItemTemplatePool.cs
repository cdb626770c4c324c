/*
 * Loads item templates from the "items" Unity text resource and answers floor and type queries
 * over them. LoadItems parses the JSON with MiniJSON. The static ReadItemsValuesJson turns each
 * object under the chosen top-level key into an ItemTemplate. ArmoryTemplatePool also uses that
 * method for its armor and weapon lists.
 */
using Model.RPG.Items;
using MiniJSON;
using System.Collections.Generic;
using UnityEngine;
using Tools.Collections;

namespace Model.RPG.Items {

	///
	/// Item templates that specify the items defined by a JSON string.
	///
	public class ItemTemplatePool {

		//
		// Contructor and Data.
		//
		protected ItemTemplate.List _items = new ItemTemplate.List();

		public ItemTemplatePool() { }


		public ItemTemplate.List GetItems { get { return _items; } }

		//
		// Query the floor range for proper item selection.
		//
		public ItemTemplate.List GetItemsOnFloor(int floor) {
			var items = new ItemTemplate.List();
			
			foreach(var instance in _items){
				// Floor bounds are inclusive on both ends, as in ArmoryTemplatePool.
				if(instance._floorRange._min <= floor && floor <= instance._floorRange._max ) {
					items.Add( instance );
				}
			}
			return items;
		}

		//
		// Search items by type.
		//
		public ItemTemplate.List GetItemsByType( Item.ItemType itemType ) {
			var items = new ItemTemplate.List();
			
			foreach( var instance in _items ){
				if( instance._type == itemType ) {
					items.Add( instance );
				}
			}
			return items;
		}


		//
		// Reading item configurations
		//
		public void LoadItems() {
			var res = "items";
			var aRes = Resources.Load(res) as TextAsset;

			LoadItemsValuesJson( ref _items, aRes.text );
		}
		
		protected void LoadItemsValuesJson( ref ItemTemplate.List items, string text ) {
			var dict = Json.Deserialize(text) as Dictionary<string, object>;
			ReadItemsValuesJson( ref items, dict, "items" );
		}

		public static void ReadItemsValuesJson(ref ItemTemplate.List items, Dictionary<string, object> dict, string keyname) {
			foreach( var keypair in dict ) {
				var key = keypair.Key.ToLower();
				var val = keypair.Value;
				
				// Only the top-level key equal to keyname is read. Since key is lowercased,
				// keyname has to be lowercase.
				if( key == keyname ) {
					// The value must be a JSON array of objects. Each element is cast to a
					// dictionary in the loop below.
					var entries = (List<object>) val;
					
					foreach( Dictionary<string, object> entry in entries ) {
						var t = new ItemTemplate();
						t.ReadFromJson( entry );
						items.Add( t );
					}
				}
			}

			// The whole list is passed on, including any templates it held before this call.
			GameData.TemplatePoolData.AddItemRange( items );
		}
	}
}
