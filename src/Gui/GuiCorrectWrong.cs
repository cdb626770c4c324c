/*
 * Shows a correct or wrong label after an answer. The panel hides itself when _TimeShowResult runs
 * out, while the mouse button is held, or when the touch count differs from the one recorded when
 * it was shown.
 */
using UnityEngine;

namespace Gui
{
public class GuiCorrectWrong : MonoBehaviour
{
	public float _TimeShowResult = 3;
	public GameObject _correctLabel;
	public GameObject _wrongLabel;

	protected float _time;
	protected int _touches;

	public void UpdatePanel(bool answerIsCorrect)
	{
		_time = _TimeShowResult;
		NGUITools.SetActive(_correctLabel, answerIsCorrect);
		NGUITools.SetActive(_wrongLabel, !answerIsCorrect);
		_touches = Input.touchCount;
	}

	public void OnClick()
	{
		NGUITools.SetActive(gameObject, false);
	}

	void Update()
	{
		_time -= Time.deltaTime;

		// Once all fingers lift, the baseline drops to zero, so the next new touch closes the
		// panel.
		if (Input.touchCount != _touches && Input.touchCount == 0)
		{
			_touches = 0;
		}

		if (_time <= 0 || Input.GetMouseButton(0) || Input.touchCount != _touches)
		{
			NGUITools.SetActive(gameObject, false);
		}
	}
}
}
