/*
 * Holds a pair of damage numbers, normal and critical, and builds them from a JSON-style
 * dictionary or copies them from another instance.
 */
using System;
using System.Collections.Generic;

namespace Model.RPG.Characters.Values {
	public class Damage {

		//
		// Properties
		//
		public int _normal;
		public int _critical;

		//
		// Methods
		//
		public void CopyFrom(Damage damage) {
			this._normal = damage._normal;
			this._critical = damage._critical;
		}

		//
		// Character.Values.Init
		//
		internal static Damage ReadFromJson(Dictionary<string, object> dictionary) {
			var element = new Model.RPG.Characters.Values.Damage();

			foreach (var keypair in dictionary) {
				// Keys are lowercased, so "Normal" and "NORMAL" both match. Unknown keys are
				// ignored, and a missing key leaves its field at 0.
				var key = keypair.Key.ToLower();
				switch (key) {
				case "normal": element._normal = Convert.ToInt32(keypair.Value); break;
				case "critical": element._critical = Convert.ToInt32(keypair.Value); break;
				}
			}

			return element;
		}

		//
		// ToString
		//
		public override string ToString() {
			// For example, normal 3 and critical 7 give "3-7".
			return _normal + "-" + _critical;
		}
	}
}
