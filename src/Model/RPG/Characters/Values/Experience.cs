/*
 * Tracks experience points toward a threshold that grows by a fixed step each time it is reached.
 * UpgradeOnIncrease adds points and raises the change event. When the threshold is met, it moves
 * the threshold and raises the maximum event. ReadFromJson and CopyFrom set all three numbers
 * directly and raise no events.
 */
using System;
using System.Collections.Generic;

namespace Model.RPG.Characters.Values {
	public class Experience {
		
		//
		// Properties
		//
		public int _current;
		public int _delta;
		public int _max;

		public delegate void ExperienceChangedDelegate( int value, int change );
		public event ExperienceChangedDelegate HandleExperienceChanged;
		public event ExperienceChangedDelegate HandleExperienceMaximumChanged;
		
		//
		// Methods
		//
		public void CopyFrom(Experience experience) {
			this._current = experience._current;
			this._max = experience._max;
			this._delta = experience._delta;
		}

		//
		// Evaluate experience for upgrade and return true if experience reached the max.
		//
		public bool UpgradeOnIncrease(int value) {
			// _current is never reset, so points carry over past the old maximum.
			_current += value;

			// Tell everyone!
			if (HandleExperienceChanged != null) {
				HandleExperienceChanged( _current, value );
			}

			// Do we reached the max?
			bool upgrade = _current >= _max;
			if( upgrade ) {
				_max += _delta;
				// Tell everyone!
				if (HandleExperienceMaximumChanged != null ) {
					HandleExperienceMaximumChanged( _max, _delta );
				}
			}
			return upgrade;
		}
		
		//
		// Character.Values.Init
		//
		internal static Experience ReadFromJson( Dictionary<string, object> dictionary ) { 
			var element = new Model.RPG.Characters.Values.Experience();
			
			foreach (var keypair in dictionary) {
				var key = keypair.Key.ToLower();
				switch (key) {
				case "current": element._current = Convert.ToInt32( keypair.Value ); break;
				case "delta": element._delta = Convert.ToInt32( keypair.Value ); break;
				case "max": element._max = Convert.ToInt32( keypair.Value ); break;
				}
			}
			
			return element;
		}

		//
		// ToString
		//
		public override string ToString() {
			return _current + "/" + _max;
		}
	}
}
