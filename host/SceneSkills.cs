/*
 * Builds the combat skill panels and the upgrade panel, then wires them into the game and its
 * states. BuildSkills creates a dungeon panel and a quiz panel under the HUD, fills each with four
 * skill buttons through SkillButtons, and hands both to a SkillPanelController under the UI root.
 * BuildUpgrade creates a three-choice upgrade panel that shares the HUD's point bars and links
 * itself to the explore and upgrade states. BuildSkills has to run before anything that reads
 * _game._skillPanelControl, such as the tutorial's button list.
 */
using Core;
using GameState;
using Gui.Menu;
using UnityEngine;
using View;
using static Host.SceneBuilder;

namespace Host
{
    /// <summary>The dungeon and quiz skill panels with their skill buttons, and the upgrade panel.</summary>
    public partial class Scene
    {
        private void BuildSkills(GuiEmptyPanel hud, Gui.Bar.GuiHGPointBars bars)
        {
            Gui.Combat.GuiDungeonSkills dungeonSkills = Panel<Gui.Combat.GuiDungeonSkills>("DungeonSkills", hud.transform);
            // The handler name refers to a method on Game, not on the panel; SkillButtons binds it
            // to the shared Game instance as the panel's _onSkillFinish.
            SkillButtons(dungeonSkills, "OnDungeonSkillButtonPressed");
            // GuiQuizSkills goes through the same SkillButtons helper, which accepts a
            // GuiDungeonSkills, so the quiz panel gets the same four-button layout.
            Gui.Combat.GuiQuizSkills quizSkills = Panel<Gui.Combat.GuiQuizSkills>("QuizSkills", hud.transform);
            SkillButtons(quizSkills, "OnQuestionSkillButtonPressed");
            // Pausing is for exploring; the quiz panel's pause button stays hidden.
            dungeonSkills._pauseButton.onClick.Add(new EventDelegate(_game, "OnExploreOpenPack"));
            Named(dungeonSkills._pauseButton, "Pause", "OnExploreOpenPack");
            quizSkills._pauseButton.gameObject.SetActive(false);
            // The array holds the dungeon panel first and the quiz panel second.
            _game._guiManager._skillPanels = new UIPanel[] { dungeonSkills.GetComponent<UIPanel>(), quizSkills.GetComponent<UIPanel>() };
            // The controller is placed under the UI root rather than the HUD.
            _game._skillPanelControl = Child<SkillPanelController>(_uiRoot.transform, "SkillPanelController");
            _game._skillPanelControl._dungeonSkills = dungeonSkills;
            _game._skillPanelControl._questionSkills = quizSkills;
            _game._skillPanelControl._geniusBar = bars._geniusPointsBar;
            _game._skillPanelControl._shiny = AnimationGroup(_game._skillPanelControl.transform, "Shiny");
            _game._skillPanelControl._steal = AnimationGroup(_game._skillPanelControl.transform, "Steal");
        }

        private void BuildUpgrade(GameStates states, Gui.Bar.GuiHGPointBars bars)
        {
            GuiUpgradeRaw upgrade = Panel<GuiUpgradeRaw>("Upgrade");
            // There are three choices, named Upgrade0 to Upgrade2, and all of them send their
            // presses to the same OnUpgradeButtonPressed.
            upgrade._upgradeButtons = new UIButton[3];
            for (int i = 0; i < 3; i++)
            {
                upgrade._upgradeButtons[i] = Named(Button(upgrade.transform, upgrade, "OnUpgradeButtonPressed"), "Upgrade" + i);
                // After the caption (the header): the upgrade tag, the description and the stats.
                Children<UILabel>(upgrade._upgradeButtons[i].transform, "Line", 3);
            }
            upgrade._healthBar = bars._hitPointsBar;
            upgrade._geniusBar = bars._geniusPointsBar;
            // The flying upgrade's parts sit under a holder of their own, which the panel hides between flights.
            GameObject flight = Child(upgrade.transform, "UpgradeFlight");
            upgrade._animShiny = Child(flight.transform, "_animShiny");
            upgrade._animSprite = Child<UISprite>(flight.transform, "_animSprite");
            Fill(upgrade);
            upgrade._animShiny.AddComponent<View.VisualEffects.ViewFollowGameObject>();
            upgrade._animSprite.gameObject.AddComponent<TweenAlpha>();
            Buttons(upgrade.transform, upgrade, "UpgradeAnimationStop");
            // The two objects are linked in both directions: the panel keeps the explore state,
            // and the upgrade state keeps the panel.
            upgrade._exploreGameState = states.Explore;
            states.Upgrade._guiUpgradeRaw = upgrade;
            State(states.Upgrade, "Upgrade", upgrade);
        }

        /// <summary>
        /// Buttons take the panel's name plus an index; for example, a panel named "DungeonSkills"
        /// gets DungeonSkillsSkill0 through DungeonSkillsSkill3.
        /// </summary>
        private static void SkillButtons(Gui.Combat.GuiDungeonSkills panel, string handler)
        {
            // The shared registry is looked up by the Game type, and the result is cast to
            // MonoBehaviour so EventDelegate can call the handler by name.
            panel._onSkillFinish = new EventDelegate((MonoBehaviour)Shared[typeof(Game)], handler);
            panel._skills = new Gui.Combat.GuiSkillButton[4];
            for (int i = 0; i < panel._skills.Length; i++)
            {
                UIButton button = Named(Button(panel.transform, panel, "OnSkillButtonPressed"), panel.name + "Skill" + i);
                Gui.Combat.GuiSkillButton skill = button.gameObject.AddComponent<Gui.Combat.GuiSkillButton>();
                skill._button = button;
                // One light per genius point the skill costs.
                skill._geniusPointsNeededIcons = Children<UISprite>(button.transform, "GeniusPoint", Model.RPG.Characters.Skills.AbstractSkill.MaxGPCost);
                skill._activeGpLedName = "GeniusPointLit";
                skill._inactiveGpLedName = "GeniusPointDark";
                Fill(skill);
                // Holding a button calls the info handler and letting go calls the release
                // handler, separately from the ordinary click.
                Trigger(button.gameObject, panel, "OnSkillInfoButtonPressed", "OnSkillInfoButtonReleased");
                panel._skills[i] = skill;
            }
            // A held skill's picture, type, info and level.
            Nest(panel, "_skillInfoWidget", "_skillInfoSprite", "_skillInfoHeader", "_skillInfoStats", "_skillInfoLevel");
            Fill(panel);
        }

        /// <summary>An aura under its sprite and an icon under its own parent, as SkillPanelController shows and hides them.</summary>
        private static SkillPanelController.AnimationGroup AnimationGroup(Transform parent, string name)
        {
            // For "Steal", the aura is found under the sprite Steal/Aura and the icon under
            // StealIcon/Icon.
            SkillPanelController.AnimationGroup group = new SkillPanelController.AnimationGroup();
            group.aura = Child(Child<UISprite>(parent, name).transform, "Aura");
            group.aura.AddComponent<View.VisualEffects.ViewFollowGameObject>();
            group.icon = Child<UISprite>(Child(parent, name + "Icon").transform, "Icon");
            group.icon.gameObject.AddComponent<TweenAlpha>();
            return group;
        }
    }
}
