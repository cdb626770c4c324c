/*
 * A settings panel whose view reset and whose difficulty, content and sound handlers do nothing.
 */
using GameState;
using UnityEngine;

namespace Gui.Menu
{
	public class GuiMenuSettings : AbstractGuiPanel
	{
		public GuiMenuSettings()
		{
		}

		public override void ResetView()
		{
		}

		public void OnDifficultySettings()
		{
		}

		public void OnContentSettings()
		{
		}

		public void OnSoundSettings()
		{
		}
	}
}
