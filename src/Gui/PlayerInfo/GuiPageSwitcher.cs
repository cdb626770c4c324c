/*
 * Activates only the page whose _id matches and resets its view; every other page is hidden.
 */
using UnityEngine;
namespace Gui.PlayerInfo
{
	public class GuiPageSwitcher : MonoBehaviour
	{
		public AbstractGuiPanel[]	_pages;

		public void SwitchToPage(string id) {

			foreach (AbstractGuiPanel page in _pages) {
				bool active = page._id == id;
				NGUITools.SetActive(page._uiPanel.gameObject, active);
				if (active) {
					page.ResetView();
				}
			}
		}
	}
}
