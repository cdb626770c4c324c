/*
 * Shows a connected, failed or popup sprite for a given time, then fades the shown sprite out and
 * hides everything. SetActive records which sprite Update fades. Alpha stays full until _time
 * reaches zero and then falls as 1 + 5·_time, so the fade lasts 0.2 seconds before Hide runs.
 */
using UnityEngine;

namespace Gui
{
public class GuiServerMessage : MonoBehaviour
{
	public UISprite _connected;
	public UISprite _connectionfailed;
	public UISprite _popUpMessage;

	private float _time;
	private UISprite _active;

	public void Hide()
	{
		_active = null;
		NGUITools.SetActive(_connected.gameObject, false);
		NGUITools.SetActive(_connectionfailed.gameObject, false);
		NGUITools.SetActive(_popUpMessage.gameObject, false);
		NGUITools.SetActive(gameObject, false);
	}

	public void ShowConnection(bool established, float duration)
	{
		_time = duration;
		SetActive(established ? _connected : _connectionfailed);
		NGUITools.SetActive(_connected.gameObject, established);
		NGUITools.SetActive(_connectionfailed.gameObject, !established);
		NGUITools.SetActive(gameObject, true);
	}

	public void ShowPopupMessage(string message, Color color, float duration = 1)
	{
		_time = duration;
		SetActive(_popUpMessage);
		NGUITools.SetActive(_popUpMessage.gameObject, true);
		NGUITools.SetActive(gameObject, true);

		UILabel label = _popUpMessage.GetComponentInChildren<UILabel>();
		label.text = message;

		UISprite[] sprites = _popUpMessage.GetComponentsInChildren<UISprite>();
		if (sprites.Length > 1)
		{
			// Tints the second sprite found with the caller's colour but keeps that sprite's own
			// alpha.
			Color glowColor = sprites[1].color;
			color.a = glowColor.a;
			sprites[1].color = color;
		}
	}

	void SetActive(UISprite active)
	{
		_active = active;
		SetActiveAlpha(1);
	}

	void SetActiveAlpha(float alpha)
	{
		Color color = _active.color;
		color.a = Mathf.Clamp01(alpha);
		_active.color = color;
	}

	void Update()
	{
		_time -= Time.deltaTime;
		if (_time <= 0)
		{
			// At _time -0.1 the alpha is 0.5; at -0.2 it is 0 and Hide runs.
			SetActiveAlpha(1 + _time*5);
			if (_time <= -0.2f)
			{
				Hide();
			}
		}
	}
}
}
