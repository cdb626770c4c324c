using Core;
using GameState;
using Gui;
using Gui.Menu;
using Gui.Menu.Package;
using UnityEngine;
using View;
using static Host.SceneBuilder;

namespace Host
{
    /// <summary>The tutorial: its start view (package load and credits) and the panel whose TutorialMode the animation events drive.</summary>
    public partial class Scene
    {
        private void BuildTutorialStates(GameStates states, GuiEmptyPanel hud)
        {
            GuiTutorialStartView tutorialStart = ViewPanel<GuiTutorialStartView>("TutorialStart");
            tutorialStart._skipButton = Button(tutorialStart.transform, tutorialStart, "OnSkipButtonPressed");
            // The credits scroll while the package loads: the panel scrolls itself, the label's text comes from the credits file.
            tutorialStart._creditPanel = Child<ScrollTextPanel>(tutorialStart.transform, "TutorialCredits");
            tutorialStart._creditPanel._direction = new Vector2(0f, 25f);
            tutorialStart._creditPanel._scrollView = tutorialStart._creditPanel.gameObject.AddComponent<UIScrollView>();
            tutorialStart._creditPanel._container = tutorialStart._creditPanel.gameObject;
            tutorialStart._creditPanel._label = Child<UILabel>(tutorialStart._creditPanel.transform, "Credits");
            tutorialStart._creditPanel._lowerLimit = Child<UISprite>(tutorialStart._creditPanel.transform, "LowerLimit");
            View.Tools.LabelFromTextData credits = tutorialStart._creditPanel._label.gameObject.AddComponent<View.Tools.LabelFromTextData>();
            credits._label = tutorialStart._creditPanel._label;
            credits._localised = true;
            Fill(tutorialStart);
            State(states.TutorialStart, "TutorialStart", tutorialStart);

            GuiEmptyPanel tutorial = Panel<GuiEmptyPanel>("Tutorial");
            GameObject modeObject = Child(tutorial.transform, "TutorialMode");
            TutorialMode mode = modeObject.AddComponent<TutorialMode>();
            states.Tutorial._animator = modeObject.AddComponent<Animator>();
            states.Tutorial._tutorialMode = mode;
            // Places in the floor-1 room (its inside is 1..11 by 1..7): the middle column and the north rows, which the
            // room's one random crate almost never takes.
            mode._displayText = new TutorialMode.InfoTextDisplay[]
            {
                Step("tutorial.welcome", 6, 1),
                Step("tutorial.move", 6, 6),
                Step("tutorial.fight", 6, 6, new Vector2(6, 7)),
                Step("tutorial.quiz", 6, 6, new Vector2(6, 7)),
                Step("tutorial.critical", 6, 6, new Vector2(6, 7)),
                Step("tutorial.hitpoints", 6, 6),
                Step("tutorial.geniuspoints", 6, 6),
                Step("tutorial.skills", 6, 5, new Vector2(5, 7), new Vector2(7, 7)),
                Step("tutorial.chest", 6, 6),
                Step("tutorial.stairs", 6, 7),
                Step("tutorial.end", 6, 6),
            };
            mode._quizDisplayTextIndex = new int[] { 2, 3, 4 };
            mode._sildeToUpperDisplayTextIndex = new int[] { 8 };
            // Unlike the steps' places, the chest's is on the floor, not in the room (which starts at 1,1).
            mode._chestPosition = new Vector2(7, 8);
            mode._infoLowerAnchors = new TutorialMode.InfoWidgetAnchors { top = 200f, bottom = 20f };
            mode._infoUpperAnchors = new TutorialMode.InfoWidgetAnchors { top = -20f, bottom = -200f };
            // The info widget with the step's text, and the buttons to go on or to leave.
            mode._infoWidget = Child<UISprite>(modeObject.transform, "InfoWidget");
            mode._infoHeadline = Child<UILabel>(mode._infoWidget.transform, "Headline");
            mode._infoDescription = Child<UILabel>(mode._infoWidget.transform, "Description");
            mode._infoSprite = Child<UISprite>(mode._infoWidget.transform, "Picture");
            Button(mode._infoWidget.transform, mode, "FadeOutJumpToNextDisplay");
            Buttons(modeObject.transform, mode, "QuitTutorial");
            // The buttons the hand taps: the first dungeon skill and the first upgrade choice.
            mode._buttons = new UIButton[] { _game._skillPanelControl._dungeonSkills._skills[0]._button, states.Upgrade._guiUpgradeRaw._upgradeButtons[0] };

            TutorialModeClickMotion clickMotion = Child<TutorialModeClickMotion>(modeObject.transform, "TutorialModeClickMotion");
            clickMotion.gameObject.AddComponent<Animator>();
            clickMotion._quiz = states.Quiz._quizGuiPages[0];
            clickMotion._upgrade = states.Upgrade._guiUpgradeRaw;
            // Parked outside 0..1 until its animation moves the hand.
            clickMotion._tPosition = -1f;
            Fill(clickMotion);
            clickMotion.gameObject.SetActive(false);
            states.Tutorial._tutorialModeClickMotion = clickMotion;
            Fill(mode);
            // The dungeon skills are one of the state's panels, so its Resume shows the skills a step has just given.
            State(states.Tutorial, "Tutorial", tutorial, hud, _game._skillPanelControl._dungeonSkills);
        }

        /// <summary>A step of the tutorial: its text, the hero's place and the monsters' places in the room.</summary>
        private static TutorialMode.InfoTextDisplay Step(string id, float x, float y, params Vector2[] monsters)
        {
            return new TutorialMode.InfoTextDisplay { _localisationID = id, _spriteName = id, _playerPosition = new Vector2(x, y), _monsterPositions = monsters };
        }
    }
}
