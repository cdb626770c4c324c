/*
 * Places an info button over the player's screen position. After a press held for the configured
 * delay, it shows a popup with normal and critical damage bonuses. Release stops the named
 * coroutine and hides the popup, so a short press shows nothing.
 */
using UnityEngine;
using System.Collections;


namespace Gui.PlayerInfo
{
	public class GuiPlayerStats : MonoBehaviour {
		public UILabel		_damageNormal;
		public UILabel		_damageCritical;

		public UIButton		_playerStatsInfoButton;
		public UISprite		_playerStatsInfoSprite;

		private void SetPlayerInfoStats() {
			Model.RPG.Characters.Player player = (Model.RPG.Characters.Player) Core.Game.Instance.GetDungeonFloor.GetLocalPlayer._character;

			_damageNormal.text = "+" + player.Damage._normal;
			_damageCritical.text = "+" + player.Damage._critical;
		}

		private void OnEnable() {
			_playerStatsInfoSprite.gameObject.SetActive(false);
			
			if (Core.Game.Instance.GetFloorAdapter.GetPlayer != null) {
				OnPlayerMove();
			}
		}

		public void OnPlayerMove() {
			Vector2 localSize		= _playerStatsInfoButton.GetComponent<UISprite>().localSize;
			Vector3 playerPosition	= View.ModelToView.GetVector3(Core.Game.Instance.GetFloorAdapter.GetPlayer.Position);
			Vector3 screenPosition	= Camera.main.WorldToScreenPoint(playerPosition);
			screenPosition.z		= 0f;
			// Raises the button by a quarter of the sprite's height minus its width, in screen
			// pixels, before converting to UI camera space.
			screenPosition.y		+= 0.25f * (localSize.y - localSize.x);
			_playerStatsInfoButton.transform.position	= UICamera.mainCamera.ScreenToWorldPoint(screenPosition);
		}

		private IEnumerator DelayShowPlayerStatsInfo() {
			yield return new WaitForSeconds(Core.Game.Instance._settings._delayTimeForInfo);

			Core.Game.Instance._guiInput	= Core.Game.GuiInputType.Clicked;

			SetPlayerInfoStats();

			// Maps the button's world x to an anchor factor: x = -0.5 gives 1.2, and x = 0.5 gives
			// -0.2.
			float fx	= 1.2f - 1.4f*(_playerStatsInfoButton.transform.position.x + 0.5f);
			_playerStatsInfoSprite.leftAnchor.Set(fx, -164.0f);
			_playerStatsInfoSprite.rightAnchor.Set(fx, 164.0f);
			_playerStatsInfoSprite.gameObject.SetActive(true);

			yield return null;
		}

		public void OnPlayerStatsInfoButtonPressed() {
			StartCoroutine("DelayShowPlayerStatsInfo");
		}

		public void OnPlayerStatsInfoButtonReleased() {
			_playerStatsInfoSprite.gameObject.SetActive(false);

			StopCoroutine("DelayShowPlayerStatsInfo");
		}
	}
}
