/*
 * Wraps an NGUI button together with its label and sprite, which are found in Awake. SetLabel
 * splits text at "///": the digit after the separator chooses the pivot, and the rest goes to an
 * italic sublabel. That sublabel is created on first need by cloning the main label at three
 * quarters of its font size. SetColor swaps the last character of the sprite name for R, G or B.
 */
using Core;
using UnityEngine;

namespace Gui
{
public class GuiButton : MonoBehaviour
{
	public static readonly string UnitSeparator = "///";

	protected UIButton _button;
	protected UILabel _label;
	protected UILabel _sublabel;
	protected UISprite _sprite;

	private string[] _colorstate = new string[] {"R", "G", "B"};

	void Awake()
	{
		_button = GetComponent<UIButton>();
		_label = GetComponentInChildren<UILabel>();
		_sprite = GetComponent<UISprite>();
	}

	public void IsEnabled(bool on)
	{
		_button.isEnabled = on;
	}

	public void SetLabel(string label)
	{
		_label.text = SetSublabel(label);
	}

	string SetSublabel(string label)
	{
		int index = label.IndexOf(UnitSeparator);
		if (index < 0)
		{
			// Hides any sublabel left over from earlier text.
			if (_sublabel != null)
			{
				_sublabel.gameObject.SetActive(false);
			}

			return label;
		}

		CreateSublabel();

		UIWidget.Pivot pivot = UIWidget.Pivot.BottomRight;
		// Reads one character after the separator as a digit: 1 gives BottomLeft, 2 gives
		// BottomRight and anything else gives Bottom. For example, "Speed///1km/h" gives the label
		// "Speed" and the sublabel "km/h".
		int value = label[index + 3] - '0';
		switch (value)
		{
			default:
				pivot = UIWidget.Pivot.Bottom;
				break;
			case 1:
				pivot = UIWidget.Pivot.BottomLeft;
				break;
			case 2:
				pivot = UIWidget.Pivot.BottomRight;
				break;
		}

		string newSublabel = label.Substring(index + 4, label.Length - index - 4);
		string newLabel = label.Substring(0, index);
		_sublabel.text = newSublabel;
		_sublabel.pivot = pivot;
		_sublabel.gameObject.SetActive(true);

		return newLabel;
	}

	void CreateSublabel()
	{
		if (_sublabel == null)
		{
			GameObject labelGo = (GameObject) Instantiate(_label.gameObject);
			labelGo.name = "SubLabel";
			labelGo.transform.parent = _label.transform.parent;
			labelGo.transform.localPosition = _label.transform.localPosition;
			labelGo.transform.localScale = _label.transform.localScale;
			_sublabel = labelGo.GetComponent<UILabel>();
			_sublabel.fontStyle = FontStyle.Italic;
			_sublabel.fontSize = _label.fontSize*3/4;
		}
	}

	public string GetLabel()
	{
		return _label.text;
	}

	public void Highlight(bool on)
	{
		SetColor((on ? ButtonColorState.Green : ButtonColorState.Blue));
	}

	public void SetColor(ButtonColorState state)
	{
		// Expects the sprite name to end in a colour letter, so "ButtonB" with Green becomes
		// "ButtonG".
		_sprite.spriteName = _sprite.spriteName.Substring(0, _sprite.spriteName.Length - 1) + _colorstate[(int) state];
		_button.normalSprite = _sprite.spriteName;
	}

	public void ResetColor()
	{
		SetColor(ButtonColorState.Blue);
	}

	public void SetActive(bool value)
	{
		_button.gameObject.SetActive(value);
		_label.gameObject.SetActive(value);
	}

	public UILabel GetUILabel
	{
		get { return _label; }
	}

	public UIButton GetUIButton
	{
		get { return _button; }
	}

	public enum ButtonColorState
	{
		Red = 0,
		Green = 1,
		Blue = 2,
	}
}
}
