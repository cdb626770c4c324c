/*
 * Keeps two separate template lists, armors and weapons, each loaded from a Unity text resource of
 * the same name. The JSON is parsed with MiniJSON, and each list is read from the top-level key
 * "armors" or "weapons" through ItemTemplatePool.ReadItemsValuesJson. The floor queries return new
 * lists of templates whose floor range covers the given floor.
 */
using Model.RPG.Items;
using MiniJSON;
using System.Collections.Generic;
using UnityEngine;
using Tools.Collections;

namespace Model.RPG.Items {
	
	public class ArmoryTemplatePool {

		//
		// Contructor and Data.
		//
		private ItemTemplate.List _armors = new ItemTemplate.List();
		private ItemTemplate.List _weapons = new ItemTemplate.List();

		public ArmoryTemplatePool() { }

				
		public ItemTemplate.List GetArmors { get {return _armors;} }
		public ItemTemplate.List GetWeapons { get {return _weapons;} }

		//
		// Query the floor range for proper item selection.
		//
		public ItemTemplate.List GetArmorOnFloor(int floor) {
			var armor = new ItemTemplate.List();
			
			foreach(var instance in _armors) {
				// Both bounds are inclusive. A template with range 3-5 matches floors 3, 4 and 5,
				// but not 6.
				if(instance._floorRange._min <= floor && floor <= instance._floorRange._max) {
					armor.Add(instance);
				}
			}
			
			return armor;
		}

		public ItemTemplate.List GetWeaponsOnFloor(int floor) {
			var weapons = new ItemTemplate.List();
			
			foreach(var instance in _weapons) {
				if(instance._floorRange._min <= floor && floor <= instance._floorRange._max) {
					weapons.Add(instance);
				}
			}
			
			return weapons;
		}

		//
		// Reading item configurations
		//
		public void LoadArmors() {
			var res = "armors";
			var aRes = Resources.Load(res) as TextAsset;
			
			LoadArmoryValuesJson(ref _armors, aRes.text, "armors");
		}

		public void LoadWeapons() {
			var res = "weapons";
			var aRes = Resources.Load(res) as TextAsset;
			
			LoadArmoryValuesJson(ref _weapons, aRes.text, "weapons");
		}

		/// <summary>
		/// The keyname must be lowercase, because ReadItemsValuesJson lowercases the JSON keys
		/// before comparing them.
		/// </summary>
		protected void LoadArmoryValuesJson( ref ItemTemplate.List armory, string text, string keyname ) {
			var dict = Json.Deserialize(text) as Dictionary<string, object>;
			ItemTemplatePool.ReadItemsValuesJson( ref armory, dict, keyname );
		}
	}
}
