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
    /// <summary>The in-game panels: display, explore, combat, quiz, upgrades, results and the tutorial.</summary>
    public partial class Scene
    {
        private void BuildPlayStates(GameStates states)
        {
            // The in-game display: bars, skills and the hero's stats, shown while exploring, fighting
            // and answering.
            GuiEmptyPanel hud = Panel<GuiEmptyPanel>("Hud");
            Gui.Bar.GuiHGPointBars bars = Panel<Gui.Bar.GuiHGPointBars>("HitGeniusPoints", hud.transform);
            bars.gameObject.SetActive(true);
            Fill(bars);
            bars._hitPointsBar._sprites = Children<UISprite>(bars._hitPointsBar.transform, "Step", 10);
            bars._geniusPointsBar._sprites = Children<UISprite>(bars._geniusPointsBar.transform, "Step", 10);
            _game._guiManager._hitGeniusPointsPanel = bars.GetComponent<UIPanel>();

            BuildSkills(hud, bars);

            GuiEmptyPanel explore = Panel<GuiEmptyPanel>("Explore");
            Buttons(explore.transform, _game, "OnExploreOpenPack");
            _game._guiPlayerStats = Child<Gui.PlayerInfo.GuiPlayerStats>(hud.transform, "PlayerStats");
            State(states.Explore, "Explore", explore, hud);

            GuiEmptyPanel combat = Panel<GuiEmptyPanel>("Combat");
            states.Combat._gameCamera = _game._gameCamera;
            State(states.Combat, "Combat", combat, hud);

            BuildQuizStates(states, hud);

            BuildUpgrade(states, bars);

            GuiPauseSettings backpack = Panel<GuiPauseSettings>("Backpack");
            Buttons(backpack.transform, backpack, "OnResumeGame");
            Buttons(backpack.transform, _game, "OnFinishCurrentGame");
            Fill(backpack);
            State(states.Backpack, "Backpack", backpack);

            State(states.PreFinalResult, "PreFinalResult", Panel<GuiEmptyPanel>("PreFinalResult"));
            GuiBossDefeated bossDefeated = Panel<GuiBossDefeated>("BossDefeated");
            Fill(bossDefeated);
            State(states.BossDefeated, "BossDefeated", bossDefeated);
            GuiBossFight bossFight = Panel<GuiBossFight>("BossFight");
            Fill(bossFight);
            State(states.BossFight, "BossFight", bossFight);

            GuiEmptyPanel finalResult = Panel<GuiEmptyPanel>("FinalResult");
            Child<Gui.PlayerInfo.FinalResult.GuiPlayerScore>(finalResult.transform, "Score");
            Child<Gui.PlayerInfo.FinalResult.GuiPlayerFloor>(finalResult.transform, "Floor");
            Child<Gui.PlayerInfo.FinalResult.GuiPlayerAnimalsFreed>(finalResult.transform, "AnimalsFreed");
            Child<Gui.PlayerInfo.FinalResult.GuiPlayerProgressBar>(finalResult.transform, "ProgressBar");
            Child<Gui.PlayerInfo.FinalResult.GuiPlayerProgressCircle>(finalResult.transform, "ProgressCircle");
            Child<Gui.PlayerInfo.FinalResult.GuiPlayerSubmitScore>(finalResult.transform, "SubmitScore");
            GuiRankingButton ranking = Child<GuiRankingButton>(finalResult.transform, "Ranking");
            Fill(ranking);
            ranking._button.onClick.Add(new EventDelegate(_game, "OnRankings"));
            ranking._button.name = "OnRankings";
            Buttons(finalResult.transform, _game, "OnRetryGame", "OnFinalResultMore", "OnFinishCurrentGame");
            State(states.FinalResult, "FinalResult", finalResult);
            GuiEmptyPanel finalResultAdvanced = Panel<GuiEmptyPanel>("FinalResultAdvanced");
            Buttons(finalResultAdvanced.transform, _game, "OnFinishCurrentGame", "OnBackPressedPopState");
            State(states.FinalResultAdvanced, "FinalResultAdvanced", finalResultAdvanced);

            BuildTutorialStates(states, hud);
        }
    }
}
