/*
 * Settings panel for language, tutorial mode, leaderboard, shadow detail and screens that need a
 * server. ResetView stops running coroutines, resets the reset-progress control, hides the server
 * info popup and refreshes each toggle label that is assigned. Each toggle handler writes its
 * GamePrefs value or light setting and then calls its Show method. That method picks a
 * localization key and sets both the UILocalize key and the label text.
 */
using Common.QRDebug;
using Core;
using UnityEngine;
using System.Collections;
using GameState;

namespace Gui.Menu
{
	public class GuiMenuSettingsContent : AbstractGuiPanel
	{
		/// <summary>
		/// Pairs a button with the URL that CheckButtonServerAccessPushState requests when that
		/// button is pressed.
		/// </summary>
		[System.Serializable]
		public class ServerButton
		{
			public string _serverName;
			public UIButton _serverButton;
		}

		/// <summary>
		/// Named background colours for the info popup; ShowInfo uses white when no name matches.
		/// </summary>
		[System.Serializable]
		public class ColorName
		{
			public string _name;
			public Color _color;
		}

		public GuiResetProgress _reset;
		
		public ServerButton[] _serverButtons;
		public ColorName[]	_colors;
		
		public GameObject	_serverInfo;
		public UILabel		_serverInfoLabel;
		public UISprite		_serverInfoBackground;
		public UILabel		_tutorialPlayType;
		public UILabel		_graphicsDetail;
		public UILabel		_leaderboardOn;
	
		public Light _graphicsLight;

		public GuiMenuSettingsContent()
		{
		}

		public override void ResetView()
		{
			// Stops any pending popup hide or server check left over from a previous visit.
			StopAllCoroutines();
			
			if (null != _reset)
			{
				_reset.ResetView();
			}

			if (_serverInfo != null)
			{
				_serverInfo.SetActive(false);
			}
			
			if (_tutorialPlayType != null)
			{
				ShowTutorialType();
			}
			if (_graphicsDetail != null)
			{
				ShowGraphicsDetail();
			}

			if (_leaderboardOn != null)
			{
				ShowLeaderboardOn();
			}
		}

		/// <summary>
		/// Pushes gameState only if the server bound to the pressed button answers, even with an
		/// error status, within about 2.5 s of real time. If the pressed button is not in
		/// _serverButtons, the state is pushed without a check.
		/// </summary>
		protected IEnumerator CheckButtonServerAccessPushState(AbstractGameState gameState)
		{
			{
				bool buttonFound = false;
				foreach (ServerButton serverbutton in _serverButtons)
				{
					// UIButton.current is read before the first yield, while the click is still
					// being handled. The coroutine therefore has to be started from that click.
					if (UIButton.current == serverbutton._serverButton)
					{
						bool isReachable = true;
						ShowInfo("ui.server.check", 2.5f, "normal");
						// Waiting two frames lets the "checking" popup draw before the request
						// starts.
						yield return new WaitForEndOfFrame();
						yield return new WaitForEndOfFrame();
						WWW www = new WWW(serverbutton._serverName);
						float timer = 0.0f;
						while (!www.isDone)
						{
							// Timing uses NGUI RealTime, so the 2.5 s limit is counted in real
							// time. At 60 fps that is about 150 frames.
							if (timer > 2.5f)
							{
								isReachable = false;
								break;
							}
							timer += RealTime.deltaTime;
							yield return new WaitForEndOfFrame();
						}

						// An error without any answer (the name not resolved, no connection) means
						// the server cannot be reached.
						isReachable = isReachable && (string.IsNullOrEmpty(www.error) || www.responseHeaders.Count > 0);
						www.Dispose();
						if (isReachable)
						{
							Game.GetGameStateStack.PushState(gameState);
						}
						else
						{
							ScreenMessageQueue.LogMessage("Disable button for server " + serverbutton._serverName);
							ShowInfo("ui.server.failed", 2.0f, "error");
						}

						buttonFound = true;
						// The break means only the first entry bound to the pressed button is
						// checked.
						yield return null;
						break;
					}
				}

				if (!buttonFound)
				{
					Debug.LogWarning("button not found. did you forget to add this button to the server button list?");
					Game.GetGameStateStack.PushState(gameState);
				}
			}
			yield return null;
		}

		private void ShowInfo(string localeInfoID, float seconds, string colorname)
		{
			Color col = Color.white;
			foreach (ColorName colorPair in _colors)
			{
				if (colorname == colorPair._name)
				{
					col = colorPair._color;
					break;
				}
			}

			_serverInfoLabel.text = Localization.Get(localeInfoID);
			_serverInfoBackground.color = col;
			// The popup is hidden again after the given seconds by ShowInfoCoRoutine.
			StartCoroutine(ShowInfoCoRoutine(seconds));
		}

		private IEnumerator ShowInfoCoRoutine(float seconds)
		{
			_serverInfo.SetActive(true);
			yield return new WaitForSeconds(seconds);
			_serverInfo.SetActive(false);
			yield return null;
		}

		private void SelectLanguage(string language)
		{
			// The choice is saved first, then the runtime language is set, and only then are
			// content and package lists refreshed for it.
			GamePrefs.SetString("Language", language);
			Game.Language = language;
			Game.Instance.CheckContentOnLanguageChange();
			MasterManager.Packages.RefreshPackagesLists();
		}

		public void OnQuizletInstall()
		{
			StartCoroutine(CheckButtonServerAccessPushState(GameStateStack.State.QuizletInstall));
		}

		public void OnEnglishSelected()
		{
			SelectLanguage("English");
		}

		public void OnGermanSelected()
		{
			SelectLanguage("German");
		}

		public void OnLanguageSelected()
		{
			// Any stored value other than "German", including an unset one, switches to German;
			// German switches to English.
			if (GamePrefs.GetString("Language", string.Empty) != "German")
			{
				SelectLanguage("German");
			}
			else
			{
				SelectLanguage("English");
			}
		}

        public void OnMoreSettingsSelected()
        {
            Game.GetGameStateStack.PushState(GameStateStack.State.SettingsMore);
        }

        public void OnSoundSelected()
		{
			Game.GetGameStateStack.PushState(GameStateStack.State.SettingsSound);
		}

		public void OnLeaderboardSelected()
		{
			int leaderboardOn = GamePrefs.GetInt("LeaderboardOn", 1);
			// Subtracting from 1 flips the stored value between 0 and 1, with 1 (on) as the
			// default. Game services are connected only when it turns on.
			leaderboardOn = 1 - leaderboardOn;
			GamePrefs.SetInt("LeaderboardOn", leaderboardOn);

			if (leaderboardOn != 0)
			{
				Game.Instance.OnConnectToGameServices();
			}
			ShowLeaderboardOn();
		}

		public void OnTutorialSelected()
		{
			int tut = GamePrefs.GetInt("TutorialPlayed", 0);
			tut++;
			// Cycles 0 to 1 to 2 and back to 0; ShowTutorialType shows these as once, off and on.
			tut = tut % 3;
			GamePrefs.SetInt("TutorialPlayed", tut);
			ShowTutorialType();
		}

		public void OnGraphicsDetailSelected()
		{
			Light graphicsLight = _graphicsLight;
			if (graphicsLight != null)
			{
				// Only None and Hard are swapped; any other shadow mode is left as it is, but the
				// label is still refreshed.
				switch (graphicsLight.shadows)
				{
					case LightShadows.None:
						graphicsLight.shadows = LightShadows.Hard;
						break;
					case LightShadows.Hard:
						graphicsLight.shadows = LightShadows.None;
						break;
				}
				ShowGraphicsDetail();
			}
		}

		private void ShowLeaderboardOn()
		{
			int leaderboardOn = GamePrefs.GetInt("LeaderboardOn", 1);
			UILocalize localize = _leaderboardOn.GetComponent<UILocalize>();
			switch (leaderboardOn)
			{
				case 0:
				{
					localize.key = "ui.settings.off";
					break;
				}

				default:
				{
					localize.key = "ui.settings.on";
					break;
				}
			}
			_leaderboardOn.text = Localization.Get(localize.key);
		}

		private void ShowTutorialType()
		{
			int tut = GamePrefs.GetInt("TutorialPlayed", 0);
			UILocalize localize = _tutorialPlayType.GetComponent<UILocalize>();
			switch (tut)
			{
				// The default case covers 0 and any unexpected stored value, and shows "once".
				default:
				{
					localize.key = "ui.settings.once";
					break;
				}

				case 1:
				{
					localize.key = "ui.settings.off";
					break;
				}

				case 2:
				{
					localize.key = "ui.settings.on";
					break;
				}
			}
			_tutorialPlayType.text = Localization.Get(localize.key);
		}

		private void ShowGraphicsDetail()
		{
			// The label follows the light on the scene object named "Light and Shadow", not
			// _graphicsLight. If that object is missing, the label is left untouched.
			GameObject lightObject = GameObject.Find("Light and Shadow");
			if (lightObject != null)
			{
				Light light = lightObject.GetComponent<Light>();
				UILocalize localize = _graphicsDetail.GetComponent<UILocalize>();
				switch (light.shadows)
				{
					case LightShadows.None:
						{
							localize.key = "ui.settings.off";
							break;
						}
					case LightShadows.Hard:
						{
							localize.key = "ui.settings.on";
							break;
						}
				}
				_graphicsDetail.text = Localization.Get(localize.key);
			}
		}
	}
}
