/*
 * Difficulty picker built on the content settings panel. Each button shows a localized difficulty
 * name and a bar made from _timebar, with a blue part for the share of normal damage and a red
 * rest. The current difficulty is highlighted. Pressing a button stores its index in the game
 * settings and redraws all buttons.
 */
using UnityEngine;

namespace Gui.Menu
{
    public class GuiMenuSettingsDifficulty : GuiMenuSettingsContent
    {
        public GuiButton[]  _buttons;
        public string       _timebar        = ":";

        public GuiMenuSettingsDifficulty()
        {
        }

        private void Awake()
        {
            int settings    = _buttons.Length;
            int difficulty  = Core.Game.Instance._settings._difficultySettings.Length;
        }

        public override void ResetView()
        {
            int i;

            int settings                    = _buttons.Length;
            int difficulty                  = Core.Game.Instance._settings._difficultySettings.Length;

            Core.Game.Settings gameSettings = Core.Game.Instance._settings;
            int index                       = gameSettings._difficultyIndex;
            
            for (i=0; i < _buttons.Length; i++)
            {
                // Button i shows difficulty setting i. For example, a 10-character _timebar at
                // 0.35 gives Ceil(3.5) = 4 blue and 6 red characters, while the default
                // one-character bar is fully blue for any share above 0.
                int blueLength = Mathf.CeilToInt(_timebar.Length * gameSettings._difficultySettings[i]._percentNormalDamage);
                int redLength = _timebar.Length - blueLength;

                string loc = Localization.Get(gameSettings._difficultySettings[i]._name);
                string name = loc + "\n" +
                              "[0000ff]" + _timebar.Substring(0, blueLength) + "[-]" +
                              "[ff0000]" + _timebar.Substring(blueLength, redLength) + "[-]";

                _buttons[i].SetLabel(name);
                _buttons[i].Highlight(index == i);
            }

            // Unlike the base ResetView, this uses _reset and _serverInfo without null checks, so
            // both must be assigned.
            _reset.ResetView();
            _serverInfo.SetActive(false);
            StopAllCoroutines();
        }

        public void OnButtonPressed()
        {
            // The pressed button is found through its GuiButton component. If no entry matches,
            // the index stays the same and the view just redraws.
            GuiButton pressed   = UIButton.current.transform.GetComponent<GuiButton>();
            for (int i = 0; i < _buttons.Length; i++)
            {
                if (_buttons[i] == pressed)
                {
                    Core.Game.Instance._settings._difficultyIndex = i;
                    break;
                }
            }

            ResetView();
        }
    }
}
