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
        public const float FrameTime = 1f / 30f;

        public TextWriter _output;

        public Program(TextWriter output, string dataFolder = null)
        {
            _output = output;
            Scene.Build(dataFolder);
            Frames(1);
        }

        public static int Main(string[] args)
        {
            Program program = new Program(Console.Out);
            TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            string line;
            while ((line = input.ReadLine()) != null)
            {
                if (!program.Run(line))
                {
                    break;
                }
            }
            if (!Application.quitRequested)
            {
                EngineLoop.SendApplicationQuit();
            }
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
            Frames(Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime)));
        }

        /// <summary>Runs one command; false once the game has quit.</summary>
        public bool Run(string line)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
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
                EngineLoop.Errors.Add(exception);
                Console.Error.WriteLine(exception);
            }
            foreach (Exception exception in EngineLoop.Errors)
            {
                _output.WriteLine("error: " + exception.GetType().Name + ": " + exception.Message);
            }
            EngineLoop.Errors.Clear();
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
                    _output.WriteLine("error: unknown command " + line);
                    break;
            }
        }

        public static UIButton FindButton(string name)
        {
            foreach (UIButton button in UnityEngine.Object.FindObjectsOfType<UIButton>())
            {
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
            Vector2 start = new Vector2(640f, 360f);
            int steps = 4;
            for (int i = 0; i <= steps + 1; i++)
            {
                Touch touch = new Touch();
                touch.fingerId = 0;
                touch.position = start + delta * 40f * Mathf.Min(i, steps);
                touch.phase = i == 0 ? TouchPhase.Began : (i <= steps ? TouchPhase.Moved : TouchPhase.Ended);
                Input.SetTouches(touch);
                Frames(1);
            }
            Wait(0.5f);
            return true;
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
                Describe(panel.transform, text, true);
            }
            return text.ToString();
        }

        private static void Describe(Transform parent, StringBuilder text, bool isPanel)
        {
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
                string colour = sprite == null || string.IsNullOrEmpty(sprite.spriteName) ? string.Empty : sprite.spriteName.EndsWith("G") ? " (green)" : sprite.spriteName.EndsWith("R") ? " (red)" : string.Empty;
                // A skill button shows its skill by the icon the game set and its cost by the genius-point lights switched on.
                Gui.Combat.GuiSkillButton skill = parent.GetComponent<Gui.Combat.GuiSkillButton>();
                string icon = skill == null || !skill._skillIcon.gameObject.activeSelf ? string.Empty : " icon \"" + Localization.Get(skill._skillIcon.spriteName + ".type") + "\" " + Array.FindAll(skill._geniusPointsNeededIcons, light => light.gameObject.activeSelf).Length + " GP";
                text.AppendLine("  button " + ButtonName(button) + caption + icon + colour + (button.isEnabled ? string.Empty : " (disabled)"));
            }
            else
            {
                UILabel label = parent.GetComponent<UILabel>();
                if (label != null && !string.IsNullOrEmpty(label.text) && label.GetComponentInParent<UIButton>() == null)
                {
                    text.AppendLine("  " + parent.name + ": " + label.text.Replace("\n", " / "));
                }
                UITexture texture = parent.GetComponent<UITexture>();
                if (texture != null && texture.mainTexture != null)
                {
                    text.AppendLine("  " + parent.name + ": image " + texture.width + "x" + texture.height);
                }
                UIProgressBar bar = parent.GetComponent<UIProgressBar>();
                if (bar != null)
                {
                    text.AppendLine("  " + parent.name + ": " + Mathf.RoundToInt(bar.value * 100f) + "%");
                }
            }
            foreach (Transform child in parent)
            {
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
            if (game == null || game.GetFloorAdapter == null || game.GetFloorAdapter._dungeonFloor == null || game.GetFloorAdapter._dungeonFloor._map == null)
            {
                return "no floor\n";
            }
            return MapText.Draw(game.GetFloorAdapter);
        }
    }
}
