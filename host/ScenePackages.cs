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
    /// <summary>The package selection, start, resume, review, attribution and tutorial start panels.</summary>
    public partial class Scene
    {
        private void BuildPackageStates(GameStates states)
        {
            GuiPackageViewSelector selector = Panel<GuiPackageViewSelector>("PackageSelection");
            GuiPackageView all = Child<GuiPackageView>(selector.transform, "AllPackages");
            GuiPackageViewRecent recent = Child<GuiPackageViewRecent>(selector.transform, "RecentPackages");
            GuiPackageViewQuizlet quizlet = Child<GuiPackageViewQuizlet>(selector.transform, "QuizletPackages");
            selector._packageManagers = new GuiPackageView[] { all, quizlet, recent };
            selector._assetPool = Child(selector.transform, "PackageWidgets").AddComponent<GraphicAssetPool>();
            GameObject widget = Child(selector._assetPool.transform, "PackageWidget");
            widget.SetActive(false);
            GuiPackageWidget packageWidget = widget.AddComponent<GuiPackageWidget>();
            Fill(packageWidget);
            selector._assetPool._graphicAssetIDLink = new GraphicAssetPool.GraphicAssetIDLink[] { new GraphicAssetPool.GraphicAssetIDLink { _assetID = "PackageWidget", _assetView = widget } };
            Buttons(selector.transform, selector, "OnBackTopicPop");
            Fill(selector);
            State(states.PackageSelection, "PackageSelection", selector);
            states.PackageSelection._packageSelector = 0;
            states.PackageSelection._selectPackageManager = selector;
            State(states.QuizletInstall, "QuizletInstall", selector);
            states.QuizletInstall._packageSelector = 1;
            states.QuizletInstall._selectPackageManager = selector;
            State(states.RecentPackageSelection, "RecentPackageSelection", selector);
            states.RecentPackageSelection._packageSelector = 2;
            states.RecentPackageSelection._selectPackageManager = selector;

            GuiPackageSelectProgressStartView start = Panel<GuiPackageSelectProgressStartView>("PackageProgressStart");
            Buttons(start.transform, start, "OnChangeDifficultyDec", "OnChangeDifficultyInc", "OnResetProgress", "OnPlayPressed", "OnReviewButtonPressed");
            Fill(start);
            State(states.PackageProgressStart, "PackageProgressStart", start);

            GuiPackageProgressResume resume = Panel<GuiPackageProgressResume>("PackageProgressResume");
            Buttons(resume.transform, resume, "OnPlayButtonPressed", "OnReviewButtonPressed");
            Fill(resume);
            State(states.PackageProgressResume, "PackageProgressResume", resume);

            Gui.Quiz.Review.GuiReviewPanel review = Panel<Gui.Quiz.Review.GuiReviewPanel>("PackageReview");
            Fill(review);
            State(states.PackageReview, "PackageReview", review);

            GuiPackageAttributionView attribution = Panel<GuiPackageAttributionView>("PackageAttribution");
            Fill(attribution);
            Buttons(attribution.transform, _game, "OnBackPressedPopState");
            State(states.PackageAttribution, "PackageAttribution", attribution);
        }

    }
}
