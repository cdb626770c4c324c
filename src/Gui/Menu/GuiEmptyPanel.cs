/*
 * Panel with no content: resetting its view does nothing, and hiding deactivates its GameObject.
 */
using UnityEngine;
namespace Gui.Menu
{
	public class GuiEmptyPanel : AbstractGuiPanel
	{
		public GuiEmptyPanel()
		{
		}

		public override void ResetView()
		{
		}

		public void HidePanel()
		{
			gameObject.SetActive(false);
		}
	}
}
