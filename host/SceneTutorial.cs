using System;
using System.Collections.Generic;
using System.IO;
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
            GuiTutorialStartView tutorialStart = Panel<GuiTutorialStartView>("TutorialStart");
            tutorialStart._skipButton = Button(tutorialStart.transform, tutorialStart, "OnSkipButtonPressed");
            Fill(tutorialStart);
            State(states.TutorialStart, "TutorialStart", tutorialStart);

            GuiEmptyPanel tutorial = Panel<GuiEmptyPanel>("Tutorial");
            GameObject tutorialMode = Child(tutorial.transform, "TutorialMode");
            states.Tutorial._animator = tutorialMode.AddComponent<Animator>();
            states.Tutorial._tutorialMode = tutorialMode.AddComponent<TutorialMode>();
            Fill(states.Tutorial._tutorialMode);
            states.Tutorial._tutorialModeClickMotion = Child<TutorialModeClickMotion>(tutorial.transform, "TutorialModeClickMotion");
            State(states.Tutorial, "Tutorial", tutorial, hud);
        }
    }
}
