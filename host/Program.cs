/*
 * Runs the game without a display and drives it from text commands: the constructor builds the
 * scene and steps one frame, and Main passes each input line to Run until Run returns false. Run
 * echoes the command, lets Command act on it, and then prints every error collected during that
 * command, whether the engine loop gathered it or Command threw it. Input commands set up a click,
 * key, touch or message and then advance frames so the game can react. The screen and map commands
 * print text views of the active UI panels and of the current floor. Frames waits for pending
 * downloads before each engine step.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The start: builds the scene, runs the engine's frames at a fixed step and reads typed
    /// commands, one a line, from standard input or from the file given as argument.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Length of one engine step in seconds; Wait turns seconds into frames by dividing by it.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        public TextWriter _output;

        public Program(TextWriter output, string dataFolder = null)
        {
            _output = output;
            Scene.Build(dataFolder);
            // One step right after building, so the scene has run once before the first command is
            // read.
            Frames(1);
        }

        public static int Main(string[] args)
        {
            Program program = new Program(Console.Out);
            // With a file argument, commands come from that file, otherwise from standard input;
            // either way the loop ends at end of input.
            TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            string line;
            while ((line = input.ReadLine()) != null)
            {
                if (!program.Run(line))
                {
                    break;
                }
            }
            // Reached both at end of input and when Run reports that the game has quit.
            Application.Quit();
            return 0;
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                // The network keeps up with the frames: downloads under way end before the next frame (10 s at most).
                System.Threading.SpinWait.SpinUntil(() => WWW.PendingCount == 0, 10000);
                EngineLoop.Step(FrameTime);
            }
        }

        public void Wait(float seconds)
        {
            // Rounds to whole frames and always runs at least one: 0.5 s is 0.5 / (1/30) = 15
            // frames, while 0.01 s gives 0.3, which rounds to 0 and is raised to 1, as are zero
            // and negative waits.
            Frames(Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime)));
        }

        /// <summary>Runs one command; false once the game has quit.</summary>
        public bool Run(string line)
        {
            // Empty entries are dropped, so repeated spaces between words do not produce empty
            // words; only the space character separates words.
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with '#' are skipped without being echoed and never
            // stop the loop.
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                return true;
            }
            _output.WriteLine("> " + line.Trim());
            try
            {
                Command(words, line.Trim());
            }
            catch (Exception exception)
            {
                // A thrown exception joins the errors the engine loop collected, so both kinds are
                // reported in the same "error:" form below; the full exception also goes to
                // standard error.
                EngineLoop.Errors.Add(exception);
                Console.Error.WriteLine(exception);
            }
            foreach (Exception exception in EngineLoop.Errors)
            {
                _output.WriteLine("error: " + exception.GetType().Name + ": " + exception.Message);
            }
            // Cleared so each error is reported once, under the command during which it appeared.
            EngineLoop.Errors.Clear();
            // "quit" does nothing in Command; it ends the loop here, as does a quit the game
            // itself requested.
            return !Application.quitRequested && words[0] != "quit";
        }

        private void Command(string[] words, string line)
        {
            switch (words[0])
            {
                case "screen":
                    _output.Write(Screen());
                    break;
                case "map":
                    _output.Write(Map());
                    break;
                // The word-count guards mean a known command with the wrong number of arguments
                // falls through to the default case and is reported as unknown.
                case "click" when words.Length == 2:
                    UIButton button = FindButton(words[1]);
                    if (button == null)
                    {
                        _output.WriteLine("error: no button " + words[1] + " on screen");
                        break;
                    }
                    button.Click();
                    Frames(1);
                    break;
                case "key" when words.Length == 2:
                    if (!Enum.TryParse(words[1], out KeyCode key))
                    {
                        _output.WriteLine("error: unknown key " + words[1]);
                        break;
                    }
                    // Down, held and up are all set before a single frame, so that frame sees a
                    // complete key press.
                    Input.SetKeyDown(key);
                    Input.SetKey(key);
                    Input.SetKeyUp(key);
                    Frames(1);
                    break;
                case "swipe" when words.Length == 2:
                    if (!Swipe(words[1]))
                    {
                        _output.WriteLine("error: swipe up, down, left or right");
                    }
                    break;
                case "press" when words.Length == 2:
                case "release" when words.Length == 2:
                    if (!Press(words[1], words[0] == "press"))
                    {
                        _output.WriteLine("error: nothing to press named " + words[1] + " on screen");
                    }
                    break;
                // Both fingers start 200 px apart; each moves 20 px a frame for four frames, so
                // "in" ends 200 + 2·80 = 360 px apart and "out" ends 200 − 160 = 40 px apart.
                case "pinch" when words.Length == 2 && (words[1] == "in" || words[1] == "out"):
                    // In: the fingers move apart; out: together.
                    float apart = words[1] == "in" ? 20f : -20f;
                    Fingers(new[] { new Vector2(540f, 360f), new Vector2(740f, 360f) }, new[] { new Vector2(-apart, 0f), new Vector2(apart, 0f) });
                    break;
                // The invariant culture makes "0.5" parse the same on every system locale; an
                // unparsable number falls to the default case.
                case "wait" when words.Length == 2 && float.TryParse(words[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float seconds):
                    Wait(seconds);
                    break;
                case "send" when words.Length >= 3:
                    GameObject target = GameObject.Find(words[1]);
                    if (target == null)
                    {
                        _output.WriteLine("error: no object " + words[1]);
                        break;
                    }
                    if (words.Length > 3)
                    {
                        // The fourth word is sent as an int when it parses as one, otherwise as a
                        // string; any words after it are ignored.
                        target.SendMessage(words[2], int.TryParse(words[3], out int number) ? number : (object)words[3]);
                    }
                    else
                    {
                        target.SendMessage(words[2]);
                    }
                    Frames(1);
                    break;
                case "focus" when words.Length == 2 && (words[1] == "on" || words[1] == "off"):
                    EngineLoop.SendApplicationFocus(words[1] == "on");
                    Frames(1);
                    break;
                case "quit":
                    break;
                default:
                    // The whole trimmed line is echoed back, which also covers known commands that
                    // had bad arguments.
                    _output.WriteLine("error: unknown command " + line);
                    break;
            }
        }

        public static UIButton FindButton(string name)
        {
            foreach (UIButton button in UnityEngine.Object.FindObjectsOfType<UIButton>())
            {
                // Returns the first match in FindObjectsOfType order; a button that is inactive in
                // the hierarchy or disabled never matches.
                if (ButtonName(button) == name && button.gameObject.activeInHierarchy && button.isEnabled)
                {
                    return button;
                }
            }
            return null;
        }

        /// <summary>The name a button is clicked by: its own; in a list, where a package or topic button carries the id the game gave it, that id (a delete button's after "Delete").</summary>
        public static string ButtonName(UIButton button)
        {
            Gui.Menu.Package.GuiPackageButton package = button.GetComponent<Gui.Menu.Package.GuiPackageButton>();
            // Only a button that has a package component with a non-empty id and sits under a
            // UIGrid is renamed. With id "p3", its delete button becomes "Deletep3" and any other
            // such button becomes "p3".
            if (package == null || string.IsNullOrEmpty(package._packageId) || button.GetComponentInParent<UIGrid>() == null)
            {
                return button.name;
            }
            return (button.name == "Delete" ? button.name : string.Empty) + package._packageId;
        }

        /// <summary>A finger drawn across the screen's middle over a few frames, as TouchInput reads it.</summary>
        private bool Swipe(string direction)
        {
            Vector2 delta;
            switch (direction)
            {
                case "up": delta = new Vector2(0f, 1f); break;
                case "down": delta = new Vector2(0f, -1f); break;
                case "left": delta = new Vector2(-1f, 0f); break;
                case "right": delta = new Vector2(1f, 0f); break;
                default: return false;
            }
            // Starts at the screen centre (640, 360) and moves 40 px a frame for four frames, 160
            // px in all.
            Fingers(new[] { new Vector2(640f, 360f) }, new[] { delta * 40f });
            return true;
        }

        /// <summary>Fingers put down at their starts, each moved by its step a frame for four frames, then lifted for a moment.</summary>
        private void Fingers(Vector2[] starts, Vector2[] steps)
        {
            int frames = 4;
            // Six frames, with i running from 0 to 5: at i = 0 each finger begins at its start
            // with zero delta, at i = 1..4 it moves by its step, and at i = 5 it ends at start +
            // 4·step with zero delta.
            for (int i = 0; i <= frames + 1; i++)
            {
                Touch[] touches = new Touch[starts.Length];
                for (int finger = 0; finger < touches.Length; finger++)
                {
                    touches[finger].position = starts[finger] + steps[finger] * Mathf.Min(i, frames);
                    touches[finger].deltaPosition = i == 0 || i > frames ? Vector2.zero : steps[finger];
                    touches[finger].phase = i == 0 ? TouchPhase.Began : (i <= frames ? TouchPhase.Moved : TouchPhase.Ended);
                }
                Input.SetTouches(touches);
                Frames(1);
            }
            // Half a second (15 frames) after lifting the fingers, so the game can finish reacting
            // to the gesture.
            Wait(0.5f);
        }

        /// <summary>
        /// A finger put down on (pressed) or lifted from (released) the active object of that name that
        /// takes presses (a disabled button takes none), as NGUI sends OnPress; lifted from a button, it is a click too.
        /// </summary>
        private bool Press(string name, bool pressed)
        {
            foreach (UIEventTrigger trigger in UnityEngine.Object.FindObjectsOfType<UIEventTrigger>())
            {
                UIButton button = trigger.GetComponent<UIButton>();
                // Matches on the trigger's object name, not on ButtonName; a trigger with a
                // disabled button on it is passed over.
                if (trigger.name == name && trigger.gameObject.activeInHierarchy && (button == null || button.isEnabled))
                {
                    trigger.gameObject.SendMessage("OnPress", pressed);
                    if (!pressed && button != null)
                    {
                        // A release on a button also calls Click, after OnPress(false) has been
                        // sent.
                        button.Click();
                    }
                    Frames(1);
                    return true;
                }
            }
            return false;
        }

        /// <summary>The active panels, each with its labels' text and its buttons' names.</summary>
        public static string Screen()
        {
            StringBuilder text = new StringBuilder();
            foreach (UIPanel panel in UnityEngine.Object.FindObjectsOfType<UIPanel>())
            {
                if (!panel.gameObject.activeInHierarchy)
                {
                    continue;
                }
                text.AppendLine("[" + panel.name + "]");
                // isPanel is true so the panel's own object is not skipped by the nested-panel
                // check in Describe.
                Describe(panel.transform, text, true);
            }
            return text.ToString();
        }

        private static void Describe(Transform parent, StringBuilder text, bool isPanel)
        {
            // Nested panels are not described under their parent; Screen lists each active panel
            // on its own.
            if (!isPanel && parent.GetComponent<UIPanel>() != null)
            {
                return;
            }
            UIButton button = parent.GetComponent<UIButton>();
            if (button != null)
            {
                // Every label the button shows, in order (an offer has a header, a tag, a description and stats).
                string captions = string.Join(" / ", Array.FindAll(Array.ConvertAll(parent.GetComponentsInChildren<UILabel>(), l => l.text.Replace("\n", " / ")), t => t.Length > 0));
                string caption = captions.Length > 0 ? " \"" + captions + "\"" : string.Empty;
                UISprite sprite = parent.GetComponent<UISprite>();
                // The colour is read only from the sprite name's last letter: a name ending in "G"
                // shows "(green)" and one ending in "R" shows "(red)"; any other ending adds
                // nothing.
                string colour = sprite == null || string.IsNullOrEmpty(sprite.spriteName) ? string.Empty : sprite.spriteName.EndsWith("G") ? " (green)" : sprite.spriteName.EndsWith("R") ? " (red)" : string.Empty;
                // A skill button shows its skill by the icon the game set and its cost by the genius-point lights switched on.
                Gui.Combat.GuiSkillButton skill = parent.GetComponent<Gui.Combat.GuiSkillButton>();
                string icon = skill == null || !skill._skillIcon.gameObject.activeSelf ? string.Empty : " icon \"" + Localization.Get(skill._skillIcon.spriteName + ".type") + "\" " + Array.FindAll(skill._geniusPointsNeededIcons, light => light.gameObject.activeSelf).Length + " GP";
                // The game greys a skill's icon while the genius points don't reach its cost.
                string grey = skill != null && skill._skillIcon.color.Equals(typeof(Gui.Combat.GuiSkillButton).GetField("_grey", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)) ? " (grey)" : string.Empty;
                text.AppendLine("  button " + ButtonName(button) + caption + icon + colour + grey + (button.isEnabled ? string.Empty : " (disabled)"));
            }
            else
            {
                UILabel label = parent.GetComponent<UILabel>();
                // Labels under a button are skipped here because the button's line already shows
                // their text as its caption.
                if (label != null && !string.IsNullOrEmpty(label.text) && label.GetComponentInParent<UIButton>() == null)
                {
                    text.AppendLine("  " + parent.name + ": " + label.text.Replace("\n", " / "));
                }
                UITexture texture = parent.GetComponent<UITexture>();
                if (texture != null && texture.mainTexture != null)
                {
                    text.AppendLine("  " + parent.name + ": image " + texture.width + "x" + texture.height);
                }
                // A bar of steps: those drawn full, of all it shows.
                Gui.Bar.GuiStepProgressBar steps = parent.GetComponent<Gui.Bar.GuiStepProgressBar>();
                if (steps != null)
                {
                    UISprite[] shown = Array.FindAll(steps._sprites, step => step.gameObject.activeSelf);
                    // Prints full over shown steps; with 5 steps shown, 3 of them using the
                    // foreground sprite, it prints "3/5".
                    text.AppendLine("  " + parent.name + ": " + Array.FindAll(shown, step => step.spriteName == steps._foregroundSpriteName).Length + "/" + shown.Length);
                }
                UIProgressBar bar = parent.GetComponent<UIProgressBar>();
                if (bar != null)
                {
                    // The bar's value from 0 to 1 is printed as a rounded percentage: 0.375 prints
                    // "38%".
                    text.AppendLine("  " + parent.name + ": " + Mathf.RoundToInt(bar.value * 100f) + "%");
                }
            }
            foreach (Transform child in parent)
            {
                // Inactive children and everything beneath them are left out.
                if (child.gameObject.activeSelf)
                {
                    Describe(child, text, false);
                }
            }
        }

        /// <summary>The current floor as text: the renderer's stand-in.</summary>
        public static string Map()
        {
            Core.Game game = Core.Game.Instance;
            // Each link from the game to the floor's map is checked, so "no floor" is printed
            // instead of an exception before a floor exists.
            if (game == null || game.GetFloorAdapter == null || game.GetFloorAdapter._dungeonFloor == null || game.GetFloorAdapter._dungeonFloor._map == null)
            {
                return "no floor\n";
            }
            return MapText.Draw(game.GetFloorAdapter);
        }
    }
}
