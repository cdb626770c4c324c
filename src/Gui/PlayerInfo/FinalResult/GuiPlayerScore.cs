/*
 * Writes the local player's score into the label whenever the object is enabled.
 */
using UnityEngine;

namespace Gui.PlayerInfo.FinalResult {
	public class GuiPlayerScore : MonoBehaviour {

		public UILabel _scoreText;

		void OnEnable() {
			Model.RPG.Characters.Player player = (Model.RPG.Characters.Player) Core.Game.Instance.GetDungeonFloor.GetLocalPlayer._character;

			_scoreText.text = player.Score.ToString();
		}

	}
}
