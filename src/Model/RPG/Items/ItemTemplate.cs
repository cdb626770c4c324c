/*
 * Describes one kind of item as read from a JSON object: names, asset and icon ids, type, combat
 * numbers, floor range, value and messages. ReadFromJson fills the fields from a dictionary,
 * converting strings to item types, ranges and add-values. The pools build one template per JSON
 * entry this way. Nested List is a list of templates that prints its count and capacity.
 */
using System;
using System.Collections.Generic;
using Tools;
using Tools.Collections;
using MathExtension;
using MiniJSON;
using UnityEngine;

using Model.RPG.Characters.Values;

namespace Model.RPG.Items {

	///
	/// Item that is defined by a JSON string.
	///
	public class ItemTemplate {

		public class List : System.Collections.Generic.List<ItemTemplate> {

			public List() : base() {}

			// String conversion.
			public override string ToString() {
				return Count + " (" + Capacity + ")";
			}
		}

	/// <summary>
	/// Holds a value parsed from a string such as "5,10%", as a flat part plus a percent part.
	/// </summary>
	public class ItemAddValue {
		public string value;    //!< value as specified by JSON string
		public int addValue;    //!< flat add value in item unit
		public int addPrecent;  //!< add value in percent of 'takePercentOf' value.

		// Compute value
		public ItemAddValue() {}
		public int ComputeValue(int takePercentOf) {
			// Trace: addValue 5, addPrecent 10, takePercentOf 250 gives 5 + 2500/100 = 30. Integer
			// division truncates, so takePercentOf 33 adds only 3.
			return addValue + takePercentOf * addPrecent / 100;
		}
	}
		
		//
		// Properties
		//
		public string _assetID;
		public string _iconId;		//!< Icon file name
		public string _name;
		public string _description;

		public Tools.Messages _messages;
		public Item.ItemType _type;

		public int _attack;
		public int _defense;
		public int _damage;
		public int _cards;
		/// <summary>
		/// Stays 1 when the JSON has no "level" key.
		/// </summary>
		public int _level = 1;
		public char _enchantedAgainst;

		public MathExtension.Range _floorRange;
		
		public ItemAddValue _value;
		public Tools.UniqueID _uniqueID;

		//
		// Read from JSON dictionary
		//
		public void ReadFromJson(Dictionary<string, object> dict) {
			foreach (var keypair in dict) {
				// Keys are matched case-insensitively. Unknown keys are skipped, and missing keys
				// keep the field's default.
				var key = keypair.Key.ToLower();
				var val = keypair.Value;
				var valString = System.Convert.ToString( val );
				switch(key) {
				case "name": _name = valString; break;
				case "assetid": _assetID = valString; break;
				case "iconid": _iconId = valString; break;
				case "description": _description = valString; break;
				case "type": _type = ConvertToItemType( valString ); break;
				case "attack": _attack = System.Convert.ToInt32( val ); break;
				case "defense": _defense = System.Convert.ToInt32( valString ); break;
				case "damage": _damage = System.Convert.ToInt32( val ); break;
				case "cards": _cards = System.Convert.ToInt32( val ); break;
				case "level": _level = System.Convert.ToInt32( val ); break;
				// Only the first character of the string is kept.
				case "enchanted": _enchantedAgainst = valString[0]; break;
				// Tools.Convert.ConvertToRange reads "478-498" as 478 to 498. A single number such
				// as "5" gives 5 to 19999.
				case "floors": _floorRange = Tools.Convert.ConvertToRange( valString ); break;
				case "value": _value = ConvertToItemAddValue( valString ); break;
				case "message": _messages = new Messages( valString ); break;
				case "uniqueid": _uniqueID = new UniqueID( valString ); break;
				}
			}
		}

		//
		// Convert the type name to an item type.
		//
		protected Item.ItemType ConvertToItemType( string type ) {
			var itemType = Item.ItemType.Unknown;
			// Matching ignores case, so "Quiz Chest" maps to QuizChest. Any other name gives
			// Unknown.
			type = type.ToLower();
			switch(type) {
			case "chest": itemType = Item.ItemType.MonsterChest; break;
			case "quiz chest": itemType = Item.ItemType.QuizChest; break;
			}
			return itemType;
		}

		// Convert something like '2.5' to a value where you need to specify the 'takePercentOf' value.
		private static ItemAddValue ConvertToItemAddValue( string valueString ) {
			var item = new ItemAddValue();
			// Parts are summed. "5,3,10%" gives addValue 8 and addPrecent 10. ToChance strips the
			// trailing '%' before converting.
			var values = valueString.Split( ',' );
			
			item.value = valueString;
			item.addValue = 0;
			item.addPrecent = 0;
			
			foreach( var val in values ) {
				if( val.EndsWith("%") ) {
					var value = Tools.Convert.ToChance(val);
					item.addPrecent += value;
				} else {
					var value = System.Convert.ToInt32(val);
					item.addValue     += value;
				}
			}
			return item;
		}
	}
}
