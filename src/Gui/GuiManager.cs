/*
 * Static helpers show or hide NGUI panels, and ShowPanel also resets any AbstractGuiPanel on the
 * shown panel. HideAllPanels deactivates every AbstractGuiPanel below this object except one on
 * the object itself.
 */
using Core;
using UnityEngine;

namespace Gui
{
public class GuiManager : MonoBehaviour
{
	public UIPanel _hitGeniusPointsPanel;
	public UIPanel[] _skillPanels;

	public static void ShowPanel(UIPanel panel)
	{
		NGUITools.SetActive(panel.gameObject, true);
		AbstractGuiPanel guiPanel = panel.GetComponent<AbstractGuiPanel>();
		if (guiPanel != null)
		{
			guiPanel.ResetView();
		}
	}

	public static void ShowPanelNoReset(UIPanel panel)
	{
		NGUITools.SetActive(panel.gameObject, true);
	}

	public static void HidePanel(UIPanel panel)
	{
		NGUITools.SetActive(panel.gameObject, false);
	}

	public void HideAllPanels()
	{
		AbstractGuiPanel[] panels = GetComponentsInChildren<AbstractGuiPanel>();
		foreach (AbstractGuiPanel panel in panels)
		{
			// skip me
			if (panel.gameObject == gameObject)
			{
				continue;
			}

			NGUITools.SetActive(panel.gameObject, false);
		}
	}
}
}
