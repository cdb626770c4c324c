/*
 * Pause version of the game settings panel; its extra handler resumes play by popping the current
 * game state.
 */
using Core;
using GameState;
using UnityEngine;

namespace Gui.Menu
{
    public class GuiPauseSettings : GuiMenuSettingsGame
    {
        public GuiPauseSettings()
        {
        }

        public void OnResumeGame()
        {
            Core.Game.GetGameStateStack.PopState();
        }
    }
}
