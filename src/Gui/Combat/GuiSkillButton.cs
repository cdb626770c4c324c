/*
 * Drives one skill slot. It shows one LED icon per genius point the skill costs, lights those the
 * player already has, and greys the skill icon while points are short or the player is defeated.
 * Setting GeniusPointsNeeded, changing the enabled state and each genius-point change all rerun
 * EnableGPNeededIcons. When the cost is first met, a ten-second pulse starts and Update fades it
 * out. LateUpdate shifts the icon by the shared press offset to follow the button sprite's normal
 * or pressed look.
 */
using Core;
using Model.RPG.Characters;
using Model.RPG.Characters.Skills;
using UnityEngine;
using MathExtension;

namespace Gui.Combat
{
public class GuiSkillButton : AbstractUpdateView
{
	public UISprite[] _geniusPointsNeededIcons;
	public UISprite _skillIcon;
	public AbstractSkill _skill;
	public string _id;
	public UIButton _button;
	public string _activeGpLedName;
	public string _inactiveGpLedName;

	public static GuiSkillButton _current = null;

	private static Color _grey = new Color(0.75f, 0.75f, 0.75f, 0.5f);
	private static Color _black = new Color(0.1f, 0.1f, 0.1f, 0.0f);

	/// <summary>
	/// -1 marks an empty slot: ResetView then hides the children and disables the button.
	/// </summary>
	private int _geniusPointsNeeded = -1;

	private bool _gpLevelReached = false;
	private float _blink = 0;
	private UISprite _buttonSprite;
	private Vector3 _position = Vector3.zero;

	internal int GetPlayerGeniusPoints
	{
		get
		{
			if(Game.Instance.GetDungeonFloor.GetLocalPlayer != null)
			{
				Player player = Game.Instance.GetDungeonFloor.GetLocalPlayer._character as Player;
				return player.Geniuspoints.Current;
			}
			return 0;
		}
	}

	private bool _Enable
	{
		get { return _button.isEnabled; }
		set
		{
			_button.isEnabled = value;
			EnableGPNeededIcons(value);
		}
	}

	public int GeniusPointsNeeded
	{
		get { return _geniusPointsNeeded; }
		set
		{
			_geniusPointsNeeded = value;
			EnableGPNeededIcons(_Enable);
		}
	}

	private void Start()
	{
		_buttonSprite = _button.GetComponent<UISprite>();
	}

	public override void ResetView()
	{
		if (GeniusPointsNeeded < 0)
		{
			NGUITools.SetActiveChildren(gameObject, false);
		}
		else
		{
			NGUITools.SetActiveChildren(gameObject, true);

			// Stores the button's world position once, as the icon's pressed-look spot used in
			// LateUpdate.
			if (_position.y == 0)
			{
				_position = transform.position;
			}
		}

		_Enable = IsActive();
	}

	protected bool IsActive()
	{
		return GeniusPointsNeeded >= 0;
	}

	public void EnableGPNeededIcons(bool enabled)
	{
		bool alive = true;
		if (Game.Instance.GetDungeonFloor.GetLocalPlayer != null && Game.Instance.GetDungeonFloor.GetLocalPlayer._character.IsDefeated())
		{
			alive = false;
		}

		int gpsPlayer = GetPlayerGeniusPoints;
		for(int i = 0; i < _geniusPointsNeededIcons.Length; i++)
		{
			UISprite icon = _geniusPointsNeededIcons[i];
			// Icons beyond the cost stay hidden. For example, cost 2 with 3 points shows icons 0
			// and 1, both lit, while icon 2 is hidden but still gets the active sprite.
			NGUITools.SetActive(icon.gameObject, i < _geniusPointsNeeded ? enabled : false);
			icon.spriteName = i < gpsPlayer ? _activeGpLedName : _inactiveGpLedName;
			// Lit icons turn grey when the player is defeated; unlit icons stay white.
			icon.color = i < gpsPlayer ? alive ? Color.white : _grey : Color.white;
		}

		if (gpsPlayer < _geniusPointsNeeded || !alive)
		{
			_skillIcon.color = _grey;
			_gpLevelReached = false;
			_blink = 0;
			_button.normalSprite = "Button_pressed";
		}
		else
		{
			// The pulse starts only on the change from too few points to enough, not on every
			// recheck.
			if (!_gpLevelReached)
			{
				_gpLevelReached = true;
				_blink = 10;
			}

			_skillIcon.color = Color.white;
			_button.normalSprite = "Button_normal";
		}
	}

	public void RegisterPlayerCallbacks(Player player)
	{
		player.Geniuspoints.HandleValueChanged += OnGeniusPointsValueChanged;
	}

	private void OnGeniusPointsValueChanged(int value, int change)
	{
		EnableGPNeededIcons(_Enable);
	}

	void LateUpdate()
	{
		// The icon sits at the button position while the sprite looks pressed and is offset by
		// _adjustButtonPress while it looks normal. Each branch moves the icon only when it is in
		// the other spot.
		if (_skillIcon.transform.position != _position && _buttonSprite.spriteName == "Button_pressed")
		{
			_skillIcon.transform.position = _position;
		}
		else if (_skillIcon.transform.position == _position && _buttonSprite.spriteName == "Button_normal")
		{
			_skillIcon.transform.position = _position + GuiDungeonSkills._adjustButtonPress;
		}
	}

	void Update()
	{
		if (_blink > 0)
		{
			_blink -= Time.deltaTime;
			if (_blink > 0)
			{
				// The sine of 2π·_blink gives one pulse per second, and the lerp factor
				// 0.2·(1+sin) ranges from 0 to 0.4 toward near-black.
				float lerpVal = Mathf.Sin(2 * Mathf.PI * _blink);
				_skillIcon.color = Color.Lerp(Color.white, _black, 0.2f * ((1) + lerpVal));
			}
			else
			{
				_skillIcon.color = Color.white;
			}
		}
	}
}
}
