/*
 * Pops the game state once the panel has been shown for _displayTime seconds, counting from the
 * last ResetView.
 */
using Core;
using UnityEngine;

namespace Gui.Menu
{
public class GuiBossFight : AbstractGuiPanel
{
	public float _displayTime;

	private float _timer;

	public override void ResetView()
	{
		_timer = 0f;
	}

	void Update()
	{
		_timer += Time.deltaTime;

		if (_timer >= _displayTime)
		{
			Game.GetGameStateStack.PopState();
		}
	}
}
}
