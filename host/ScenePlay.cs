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
            _game._guiManager._hitGeniusPointsPanel = bars.GetComponent<UIPanel>();

            Gui.Combat.GuiDungeonSkills dungeonSkills = Panel<Gui.Combat.GuiDungeonSkills>("DungeonSkills", hud.transform);
            SkillButtons(dungeonSkills, "OnDungeonSkillButtonPressed");
            Gui.Combat.GuiQuizSkills quizSkills = Panel<Gui.Combat.GuiQuizSkills>("QuizSkills", hud.transform);
            SkillButtons(quizSkills, "OnQuestionSkillButtonPressed");
            _game._guiManager._skillPanels = new UIPanel[] { dungeonSkills.GetComponent<UIPanel>(), quizSkills.GetComponent<UIPanel>() };
            _game._skillPanelControl = Child<SkillPanelController>(_uiRoot.transform, "SkillPanelController");
            _game._skillPanelControl._dungeonSkills = dungeonSkills;
            _game._skillPanelControl._questionSkills = quizSkills;
            _game._skillPanelControl._shiny = AnimationGroup(_game._skillPanelControl.transform, "Shiny");
            _game._skillPanelControl._steal = AnimationGroup(_game._skillPanelControl.transform, "Steal");

            GuiEmptyPanel explore = Panel<GuiEmptyPanel>("Explore");
            Buttons(explore.transform, _game, "OnExploreOpenPack");
            _game._guiPlayerStats = Child<Gui.PlayerInfo.GuiPlayerStats>(hud.transform, "PlayerStats");
            State(states.Explore, "Explore", explore, hud);

            GuiEmptyPanel combat = Panel<GuiEmptyPanel>("Combat");
            states.Combat._gameCamera = _game._gameCamera;
            State(states.Combat, "Combat", combat, hud);

            BuildQuizStates(states, hud);

            GuiUpgradeRaw upgrade = Panel<GuiUpgradeRaw>("Upgrade");
            upgrade._upgradeButtons = new UIButton[3];
            for (int i = 0; i < 3; i++)
            {
                upgrade._upgradeButtons[i] = Named(Button(upgrade.transform, upgrade, "OnUpgradeButtonPressed"), "Upgrade" + i);
            }
            Fill(upgrade);
            upgrade._animShiny.AddComponent<View.VisualEffects.ViewFollowGameObject>();
            upgrade._animSprite.gameObject.AddComponent<TweenAlpha>();
            Buttons(upgrade.transform, upgrade, "UpgradeAnimationStop");
            upgrade._exploreGameState = states.Explore;
            states.Upgrade._guiUpgradeRaw = upgrade;
            State(states.Upgrade, "Upgrade", upgrade);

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

        private static void SkillButtons(Gui.Combat.GuiDungeonSkills panel, string handler)
        {
            panel._onSkillFinish = new EventDelegate(Core.Game.Instance ?? (MonoBehaviour)Shared[typeof(Game)], handler);
            panel._skills = new Gui.Combat.GuiSkillButton[4];
            for (int i = 0; i < panel._skills.Length; i++)
            {
                UIButton button = Named(Button(panel.transform, panel, "OnSkillButtonPressed"), panel.name + "Skill" + i);
                Gui.Combat.GuiSkillButton skill = button.gameObject.AddComponent<Gui.Combat.GuiSkillButton>();
                skill._button = button;
                Fill(skill);
                panel._skills[i] = skill;
            }
            Fill(panel);
        }

        /// <summary>An aura under its sprite and an icon under its own parent, as SkillPanelController shows and hides them.</summary>
        private static SkillPanelController.AnimationGroup AnimationGroup(Transform parent, string name)
        {
            SkillPanelController.AnimationGroup group = new SkillPanelController.AnimationGroup();
            group.aura = Child(Child<UISprite>(parent, name).transform, "Aura");
            group.aura.AddComponent<View.VisualEffects.ViewFollowGameObject>();
            group.icon = Child<UISprite>(Child(parent, name + "Icon").transform, "Icon");
            group.icon.gameObject.AddComponent<TweenAlpha>();
            return group;
        }
    }
}
