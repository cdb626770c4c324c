/*
 * Updates the floor label only when the dungeon floor changes; starting at -1 forces a write on
 * the first frame.
 */
using UnityEngine;

	public class GuiFloorNumber : MonoBehaviour {
		public UILabel			_floorLabel;
		public int _currentFloor;
		
		void Start() {
			_currentFloor = -1;
		}

		private void LazyUpdateFloorNumber() {
			if (_currentFloor != Core.Game.Instance.GetDungeonFloor._currentFloor) {
				_currentFloor = Core.Game.Instance.GetDungeonFloor._currentFloor;
				_floorLabel.text = Localization.Get("ui.floor") + " " + _currentFloor.ToString();
			}
		}
		
		void Update () 
		{
			LazyUpdateFloorNumber();
		}
}
