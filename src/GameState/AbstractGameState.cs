/*
 * Base for states on the game's state stack. Entering or resuming shows the state's UI panels, and
 * exiting or pausing hides them. Update lets Escape step back through the stack. The escape switch
 * is static, so turning it off affects every state at once.
 */
using UnityEngine;

namespace GameState
{
    [System.Serializable]
    public abstract class AbstractGameState
    {
        public string _debugStateName;
        public UIPanel[] _uiPanels; // UI To Display

        private static bool _enableEscape = true;

        public virtual void Enter()
        {
            ShowPanels();
        }

        public virtual void Exit()
        {
            HidePanels();
        }

        public virtual void Pause()
        {
            HidePanels();
        }

        public virtual void Resume()
        {
            ShowPanels();
        }

        public virtual void GameRestart()
        {
        }

        public static bool EnableEscape
        {
            get { return _enableEscape; }
            set { _enableEscape = value; }
        }

        public virtual void Update()
        {
            // GetKeyUp is true only in the frame the key is released, so holding Escape down does
            // not keep popping states.
            if (EnableEscape && Input.GetKeyUp(KeyCode.Escape))
            {
                Core.Game.Instance.OnEscapeBackPopState();
            }
        }

        protected virtual void ShowPanels()
        {
            // A null _uiPanels array throws here, so subclasses must assign it, even if only to an
            // empty array.
            foreach (UIPanel panel in _uiPanels)
            {
                Gui.GuiManager.ShowPanel(panel);
            }
        }

        protected virtual void HidePanels()
        {
            foreach (UIPanel panel in _uiPanels)
            {
                Gui.GuiManager.HidePanel(panel);
            }
        }
    }
}
