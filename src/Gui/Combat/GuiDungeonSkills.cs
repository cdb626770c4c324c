/*
 * Fills a fixed row of skill buttons from the local player's skill list and shows a delayed info
 * popup while a button is held. ResetView writes each slot's skill, icon and genius-point cost,
 * then measures the pressed-icon offset once from the first button. OnSkillInfoButtonPressed
 * starts the DelaySkillInfo coroutine and the release stops it. If the coroutine completes first,
 * it fills the popup and sets _disableButton, so the next click only clears that flag. Otherwise a
 * click stores the button in the static GuiSkillButton._current and runs _onSkillFinish when
 * points suffice and the player is not defeated.
 */
using System.Collections;
using System.Collections.Generic;
using Core;
using UnityEngine;
using Model.RPG.Characters;
using Model.RPG.Characters.Skills;

namespace Gui.Combat
{
public class GuiDungeonSkills : AbstractGuiPanel
{
	public EventDelegate _onSkillFinish;
	public GuiSkillButton[] _skills;
	public Transform _skillsConsole;

	public GuiManager _guiManager;

	public UISprite _skillInfoWidget;
	public UISprite _skillInfoSprite;
	public UILabel _skillInfoHeader;
	public UILabel _skillInfoStats;
	public UILabel _skillInfoLevel;

	public UISprite _adjustPhantom;
	/// <summary>
	/// Offset from the first skill icon to the hidden phantom sprite, read by every GuiSkillButton
	/// in LateUpdate; a y of zero means it has not been measured yet.
	/// </summary>
	public static Vector3 _adjustButtonPress = Vector3.zero;

	private AbstractSkill _selectedSkill;
	private bool _disableButton;
	public UIButton _pauseButton;

	/// <summary>
	/// Returned when there is no local player, so callers can read Count without a null check.
	/// </summary>
	private List<AbstractSkill> emptySkill = new List<AbstractSkill>();

	protected List<AbstractSkill> GetPlayerSkills(bool dungeonSkills)
	{
		if (Game.Instance.GetDungeonFloor.GetLocalPlayer != null)
		{
			Player player = Game.Instance.GetDungeonFloor.GetLocalPlayer._character as Player;
			return dungeonSkills ? player._dungeonSkills : player._questionSkills;
		}

		return emptySkill;
	}

	private void SetupAdjustDistance()
	{
		// Needs at least one entry in _skills; the phantom only serves as a reference point and is
		// hidden afterwards.
		_adjustButtonPress = _skills[0]._skillIcon.transform.position - _adjustPhantom.transform.position;
		NGUITools.SetActive(_adjustPhantom.gameObject, false);
	}

	public override void ResetView()
	{
		ResetView(GetPlayerSkills(true));
		_disableButton = false;
		NGUITools.SetActive(_pauseButton.gameObject, !Game.Instance.IsInTutorialMode);
	}

	public void ResetView(List<AbstractSkill> skills)
	{
		for (int i = 0; i < _skills.Length; i++)
		{
			GuiSkillButton button = _skills[i];
			// Slots past the end of the list get no skill, the "Empty" sprite and a cost of -1,
			// which GuiSkillButton.ResetView treats as inactive. For example, three skills on five
			// buttons leave slots 3 and 4 empty.
			button._skill = i < skills.Count ? skills[i] : null;
			button._skillIcon.spriteName = i < skills.Count ? skills[i].AssetName : "Empty";
			button.GeniusPointsNeeded = i < skills.Count ? skills[i].GetGPCost : -1;

			button.ResetView();
		}

		_skillInfoWidget.gameObject.SetActive(false);

		// Measures only once, while the static offset still has y of zero, and only when at least
		// one skill is present.
		if (_adjustButtonPress.y == 0 && skills.Count > 0)
		{
			SetupAdjustDistance();
		}
	}

	public void RegisterPlayerCallbacks(Player player)
	{
		foreach (GuiSkillButton button in _skills)
		{
			button.RegisterPlayerCallbacks(player);
		}
	}

	public Vector3 GetNextPosition()
	{
		// Returns the first slot without a skill, or Vector3.zero when every slot is filled.
		for (int i = 0; i < _skills.Length; i++)
		{
			GuiSkillButton button = _skills[i];
			if (button._skill == null)
			{
				return button.transform.position;
			}
		}

		return Vector3.zero;
	}

	public Vector3 GetPositionOfSkill(string name)
	{
		// Stops at the first empty slot because ResetView fills slots in order, and matches by
		// sprite name, which ResetView sets to the skill's AssetName.
		for (int i = 0; i < _skills.Length && _skills[i]._skill != null; i++)
		{
			GuiSkillButton button = _skills[i];
			if (button._skillIcon.spriteName == name)
			{
				return button.transform.position;
			}
		}

		return Vector3.zero;
	}

	public void OnSkillButtonPressed()
	{
		// A hold that opened the info popup sets this flag, so the click after it only clears the
		// flag and fires no skill.
		if (_disableButton)
		{
			_disableButton = false;
			return;
		}

		OnSkillInfoButtonReleased();

		GuiSkillButton._current = UIButton.current.GetComponent<GuiSkillButton>();

		// A cost of 3 with 2 points left does nothing.
		if (GuiSkillButton._current.GeniusPointsNeeded <= GuiSkillButton._current.GetPlayerGeniusPoints &&
		    !Game.Instance.GetDungeonFloor.GetLocalPlayer._character.IsDefeated())
		{
			_onSkillFinish.Execute();
		}
	}

	public void OnSkillInfoButtonPressed()
	{
		Game.Instance._guiInput = Game.GuiInputType.Clicked;
		_selectedSkill = UIEventTrigger.current.GetComponent<GuiSkillButton>()._skill;
		StartCoroutine("DelaySkillInfo");
	}

	public void OnSkillInfoButtonReleased()
	{
		Game.Instance._guiInput = Game.GuiInputType.Clicked;
		_skillInfoWidget.gameObject.SetActive(false);
		StopCoroutine("DelaySkillInfo");
	}

	IEnumerator DelaySkillInfo()
	{
		// A release before this delay stops the coroutine by name, so nothing is shown.
		yield return new WaitForSeconds(Game.Instance._settings._delayTimeForInfo);
		_disableButton = true;
		_skillInfoSprite.spriteName = _selectedSkill.AssetName;
		_skillInfoHeader.text = Localization.Get(_selectedSkill.AssetName + ".type");
		_skillInfoStats.text = _selectedSkill.UpgradeInfoString(false);
		DungeonSkill ds = _selectedSkill as DungeonSkill;
		// Only dungeon skills show a level; an upgrade count of 0 is shown as level 1.
		_skillInfoLevel.text = ds != null ? Localization.Get("skill.level") + (ds.GetUpgradeCount + 1) : string.Empty;
		_skillInfoWidget.gameObject.SetActive(true);
		yield return null;
	}
}
}
