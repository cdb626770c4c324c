/*
 * Resets every view in _updateView, in array order, whenever the panel itself is reset.
 */
using Core;
using UnityEngine;

namespace Gui
{
public class GuiUpdateViewSelector : AbstractGuiPanel
{
	public AbstractUpdateView[] _updateView;

	public override void ResetView()
	{
		foreach (AbstractUpdateView view in _updateView)
		{
			view.ResetView();
		}
	}
}
}
