/*
 * Game settings and pause panel with volume buttons for sound, music and media. Awake maps each
 * button to its icon sprite. ResetView shows each current volume as a sprite step and shows either
 * the pause-only or the settings-only objects, depending on whether the current state is Backpack.
 * Each press lowers that channel by one step, wrapping from mute to full, then updates the sprite
 * and the volume.
 */
using System.Collections.Generic;
using Gui.Menu.Package;
using UnityEngine;

namespace Gui.Menu
{
	public class GuiMenuSettingsGame : AbstractGuiPanel
	{
		public GuiButton	_sound;
		public GuiButton	_music;
		public GuiButton	_media;
		public GameObject	_quitConfirmOverlay;
		public GuiPackageAttributionButton _attributionButton;
		public GameObject   _pauseObjects;
		public GameObject		_settingsObjects;

		/// <summary>
		/// Sprite suffixes indexed by step 0 to 4; "Mute" is step 0.
		/// </summary>
		private string[]    _volumeName  = new string[] { "Mute", "Volume1", "Volume2", "Volume3", "Volume4" };
		private Dictionary<GuiButton, UISprite>  _volumeSprite  = new Dictionary<GuiButton, UISprite>();
		private const int   MaxVolume   = 4;    // 0..4

		private void Awake()
		{
			List<GuiButton> buttons		= new List<GuiButton>();
			buttons.Add(_sound);
			buttons.Add(_music);
			buttons.Add(_media);

			foreach (GuiButton gb in buttons)
			{
				UISprite[] sprites			= gb.GetComponentsInChildren<UISprite>();
				// GetComponentsInChildren includes the button's own sprite; when that background
				// comes first, the icon is the second sprite.
				bool backgroundfirst		= (sprites[0] == gb.GetComponent<UISprite>());
				UISprite icon				= sprites[(backgroundfirst ? 1 : 0)];
				_volumeSprite[gb]			= icon;
			}
		}

		public override void ResetView()
		{
			OnQuitGameNoPressed();

			SetVolumeText(_sound,   MasterAudio.MasterVolumeLevel);
			SetVolumeText(_music,	MasterAudio.PlaylistMasterVolume);
			SetVolumeText(_media,    Core.Game.MediaVolume);
			bool inPauseMenu		= (Core.Game.GetGameStateStack.GetCurrentGameState == GameState.GameStateStack.State.Backpack);
			if(inPauseMenu)
				_attributionButton.Reset();
			_pauseObjects.SetActive(inPauseMenu);
			_settingsObjects.SetActive(!inPauseMenu);
			_quitConfirmOverlay.SetActive(false);
		}

		private void SetVolumeText(GuiButton button, float volume)
		{
			// Maps a volume from 0 to 1 onto five steps; for example 0.3 gives Ceil(1.2) = 2, so
			// "AudioVolume2".
			int			step			= Mathf.CeilToInt(MaxVolume * volume);
			_volumeSprite[button].spriteName = "Audio" + _volumeName[step];
		}

		public void OnMenuSoundSettingsButtonPressed()
		{
			GuiButton	button			= null;
			int			step			= 0;
			int			set				= 0;
			// Music is the channel used for any pressed button that is neither sound nor media.
			button						= _music;
			if (UIButton.current == _sound.GetUIButton)
			{
				set						= 1;
				button					= _sound;
			}
			else if (UIButton.current == _media.GetUIButton)
			{
				set						= 2;
				button					= _media;
			}

			switch(set)
			{
				default:
					step				= Mathf.CeilToInt(MaxVolume * MasterAudio.PlaylistMasterVolume);
					break;
				case 1:
					step				= Mathf.CeilToInt(MaxVolume * MasterAudio.MasterVolumeLevel);
					break;
				case 2:
					step				= Mathf.CeilToInt(MaxVolume * Core.Game.MediaVolume);
					break;
			}

			// Steps down with wrap-around: 0.5 gives 2, then 1, then 0.25. Mute gives 0, then -1,
			// which wraps to 4 and 1.0. An off-grid 0.3 goes Ceil to 2, then 1, so 0.25.
			step--;
			if (step < 0)
			{
				step					= MaxVolume;
			}

			float volume				= (float) step / (float) MaxVolume;
			SetVolumeText(button, volume);
			switch(set)
			{
				default:
					MasterAudio.PlaylistMasterVolume	= volume;
					break;
				case 1:
					MasterAudio.MasterVolumeLevel		= volume;
					break;
				case 2:
				Core.Game.MediaVolume				= volume;
					break;
			}
		}

		public void OnQuitGamePressed()
		{
			NGUITools.SetActive(_quitConfirmOverlay, true);
		}

		public void OnQuitGameNoPressed()
		{
			NGUITools.SetActive(_quitConfirmOverlay, false);
		}

		public void OnMenuSettingsCameraButtonPressed()
		{
		}
	}
}
