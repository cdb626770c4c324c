/*
 * Hero selection panel. Awake indexes the entries by button and saves the ambient light. Enabling
 * halves the ambient light, turns off the main light, plays idle and lights only the spotlight of
 * the current player type, and shows the resume entry only when slot 0 is ready; disabling puts
 * the lights back. Pressing a hero switches and saves the player type and crossfades the
 * spotlights, while entries without a character view resume the game.
 */
using System.Collections;
using System.Collections.Generic;
using Core;
using UnityEngine;
using View.Characters;

namespace Gui.Menu
{
	public class GuiMenuSettingsHeroIns : AbstractGuiPanel
	{
		[System.Serializable]
		public class ButtonToHero
		{
			public UIButton	_button;
			public Game.Settings.PlayerType		_playerType;
			public DungeonCharacterView			_characterView;
			public Light						_spotLight;
		}

		public ButtonToHero[]		_buttons;
		public Light				_mainLight;
		Color						_ambientLight;
		public float				_spotLightIntensity			= 0.65f;
		public float				_spotLightChangeDuration	= 0.5f;

		Dictionary<UIButton, ButtonToHero>		_dict		= new Dictionary<UIButton, ButtonToHero>();

		private void Awake()
		{
			foreach (ButtonToHero b2h in _buttons)
			{
				// Dictionary.Add throws if the same button appears in two entries.
				_dict.Add(b2h._button, b2h);
			}
			// Awake runs before the first OnEnable, so the undimmed ambient light is saved and
			// later restored by OnDisable.
			_ambientLight				= RenderSettings.ambientLight;
		}

		private void OnDisable()
		{
			_mainLight.gameObject.SetActive(true);
			RenderSettings.ambientLight	= _ambientLight;
		}

		private void OnEnable()
		{
			_mainLight.gameObject.SetActive(false);
			RenderSettings.ambientLight	= 0.5f * _ambientLight;

			foreach (ButtonToHero b2h in _buttons)
			{
				if (null != b2h._characterView)
				{
					b2h._characterView.PlayIdle();
					bool activeHero		= (b2h._playerType == Core.Game.Instance._settings._playerType);
					b2h._spotLight.intensity	= (activeHero ? _spotLightIntensity : 0.0f);
				}
				if (b2h._playerType == Game.Settings.PlayerType.ResumeGame)
				{
					int slot			= 0;
					bool canResume		= MasterManager.GameData.CheckGameSlotReady(slot);
					b2h._button.gameObject.SetActive(canResume);
				}
			}
		}

		public override void ResetView()
		{
		}

		public void OnMenuSettingsHeroInButtonPressed()
		{
			if (!_dict.ContainsKey(UIButton.current))
				return;

			ButtonToHero c2h			= _dict[UIButton.current];

			if (null != c2h._characterView)
			{
				// LightsOnCR indexes _buttons by the player type value, so entry order must match
				// the PlayerType numbers.
				int lastPlayerType		= (int) Core.Game.Instance._settings._playerType;
				int newPlayerType		= (int) c2h._playerType;
				if (newPlayerType != lastPlayerType)
				{
					c2h._characterView.PlayAttack(true);
					Core.Game.Instance._settings._playerType = c2h._playerType;
					GamePrefs.SetInt("PlayerType", newPlayerType);
					StartCoroutine(LightsOnCR(_spotLightChangeDuration, lastPlayerType, newPlayerType));
				}
			}
			else
			{
				Package.GuiPackageButton._last	= c2h._button.GetComponent<Package.GuiPackageButton>();
				StartCoroutine(OnMenuStartCR(0.0f, Core.Game.Instance.OnMenuResumeGame));
			}
		}

		public void OnBackPressed()
		{
			StartCoroutine(OnMenuStartCR(0.0f, Core.Game.Instance.OnBackPressedPopState));
		}

		public void OnPlayPressed()
		{
			StartCoroutine(OnMenuStartCR(0.0f, Core.Game.Instance.OnMenuNewGame));
		}

		private IEnumerator OnMenuStartCR(float delay, Events.VoidVoidDelegate call)
		{
			// With a zero delay the call runs at once inside StartCoroutine.
			if (delay > 0.0f)
				yield return new WaitForSeconds(delay);
			call();
			yield return null;
		}

		private IEnumerator LightsOnCR(float duration, int lastType, int currentType)
		{
			float time					= 0.0f;
			// Example with a duration of 0.5: at 0.25 s both lights are at 0.325. The last pass
			// clamps t to 1, so the new light ends at full intensity and the old one at 0.
			while (time <= duration)
			{
				time					+= Time.deltaTime;
				float t					= Mathf.Clamp01(time / duration);
				if (lastType != currentType)
				{
					_buttons[lastType]._spotLight.intensity = _spotLightIntensity * (1.0f - t);
				}
				_buttons[currentType]._spotLight.intensity = _spotLightIntensity * t;
				yield return new WaitForEndOfFrame();
			}
			yield return null;
		}
	}
}
