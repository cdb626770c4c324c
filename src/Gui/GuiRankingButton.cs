/*
 * On each enable, turns the ranking button on only when a leaderboard package is set and tints the
 * overlay to match. When the button is usable, its scale tween replays from the start.
 */
using Core;
using UnityEngine;

namespace Gui
{
public class GuiRankingButton : MonoBehaviour
{
	public UIButton _button;
	public UISprite _overlay;
	public TweenScale _tweenScale;

	public void OnEnable()
	{
		bool enabled = !string.IsNullOrEmpty(Game.Instance._packageWithLeaderboard);
		_button.isEnabled = enabled;
		_overlay.color = enabled ? _button.defaultColor : _button.disabledColor;
		if (enabled)
		{
			_tweenScale.ResetToBeginning();
			_tweenScale.PlayForward();
		}
	}
}
}
