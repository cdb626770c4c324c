/*
 * Builds the in-game panels and ties each one to its game state. Each panel is created, its
 * widgets are wired to handler methods named by string, and the panel is registered with State.
 * The shared hud is built first and passed on to the explore, combat, quiz and tutorial builders.
 * The bars object goes to the skills and upgrade builders. The final results are built twice over
 * the same progress views: once for all-time totals and once for the current game. The Label,
 * Caption and ProgressViews helpers at the end are reused by these panels.
 */
using Core;
using GameState;
using Gui;
using Gui.Menu;
using Gui.Menu.Package;
using UnityEngine;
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
            // The bars object is switched on here, while its two info boxes are switched off later
            // by InfoBox.
            bars.gameObject.SetActive(true);
            // Each bar's current/max shows in its info box while the bar is held.
            Nest(bars, "_hitpointInfo", "_hitpointInfoLabel");
            // Nest is called for both info boxes before Fill, and the fields these calls name are
            // read a few lines below.
            Nest(bars, "_geniuspointInfo", "_geniuspointInfoLabel");
            Fill(bars);
            // Each bar gets ten step sprites taken from its own children. The sprite names set
            // next are Heart/HeartEmpty for hit points and GeniusPoint/GeniusPointEmpty for genius
            // points.
            bars._hitPointsBar._sprites = Children<UISprite>(bars._hitPointsBar.transform, "Step", 10);
            bars._geniusPointsBar._sprites = Children<UISprite>(bars._geniusPointsBar.transform, "Step", 10);
            bars._hitPointsBar._foregroundSpriteName = "Heart";
            bars._hitPointsBar._backgroundSpriteName = "HeartEmpty";
            bars._geniusPointsBar._foregroundSpriteName = "GeniusPoint";
            bars._geniusPointsBar._backgroundSpriteName = "GeniusPointEmpty";
            // InfoBox reads _hitpointInfo and _geniuspointInfo, so it must run after Nest and Fill
            // above. Each box is anchored to its own bar, not to the shared bars object.
            InfoBox(bars._hitpointInfo, bars._hitPointsBar);
            InfoBox(bars._geniuspointInfo, bars._geniusPointsBar);
            // Press and release on each bar's game object call methods on the bars component by
            // name, so these strings must match its handler names.
            Trigger(bars._hitPointsBar.gameObject, bars, "OnHitpointInfoButtonPressed", "OnHitpointInfoButtonReleased");
            Trigger(bars._geniusPointsBar.gameObject, bars, "OnGeniusPointInfoButtonPressed", "OnGeniusPointInfoButtonReleased");
            // The GUI manager keeps the UIPanel found on the same object as the bars.
            _game._guiManager._hitGeniusPointsPanel = bars.GetComponent<UIPanel>();

            // Skills are built into the hud after the bars are fully wired, and they receive the
            // bars.
            BuildSkills(hud, bars);

            GuiEmptyPanel explore = Panel<GuiEmptyPanel>("Explore");
            Buttons(explore.transform, _game, "OnExploreOpenPack");
            // The stats component lives under the hud, not the explore panel, so it stays with the
            // other hud children. It is stored on _game.
            _game._guiPlayerStats = Child<Gui.PlayerInfo.GuiPlayerStats>(hud.transform, "PlayerStats");
            // The hero's damage shows while the stats button over the hero is held.
            Nest(_game._guiPlayerStats, "_playerStatsInfoSprite", "_damageNormal", "_damageCritical");
            Fill(_game._guiPlayerStats);
            Trigger(_game._guiPlayerStats._playerStatsInfoButton.gameObject, _game._guiPlayerStats, "OnPlayerStatsInfoButtonPressed", "OnPlayerStatsInfoButtonReleased");
            // The score and floor labels are sibling children of the hud, and each is handed to
            // its display component.
            Child<GuiIngameScore>(hud.transform, "IngameScore")._scoreLabel = Child<UILabel>(hud.transform, "Score");
            Child<GuiFloorNumber>(hud.transform, "FloorNumber")._floorLabel = Child<UILabel>(hud.transform, "Floor");
            // Explore registers its own panel together with the shared hud.
            State(states.Explore, "Explore", explore, hud);

            GuiEmptyPanel combat = Panel<GuiEmptyPanel>("Combat");
            // The combat state is given the game camera before it is registered.
            states.Combat._gameCamera = _game._gameCamera;
            State(states.Combat, "Combat", combat, hud);

            BuildQuizStates(states, hud);

            // Upgrades receive the bars rather than the hud.
            BuildUpgrade(states, bars);

            // The pause menu: resume, volumes, the package's attribution and quitting the game (after a yes).
            GuiPauseSettings backpack = Panel<GuiPauseSettings>("Backpack");
            // Pause and Settings are two child groups of the same panel. The resume, quit and
            // attribution controls sit under Pause.
            backpack._pauseObjects = Child(backpack.transform, "Pause");
            backpack._settingsObjects = Child(backpack.transform, "Settings");
            Buttons(backpack._pauseObjects.transform, backpack, "OnResumeGame", "OnQuitGamePressed");
            backpack._attributionButton = AttributionButton(backpack._pauseObjects.transform);
            VolumeButtons(backpack);
            // On the quit overlay, yes goes to _game.OnFinishCurrentGame, while no returns to the
            // backpack's own handler.
            backpack._quitConfirmOverlay = Child(backpack.transform, "QuitConfirm");
            Buttons(backpack._quitConfirmOverlay.transform, _game, "OnFinishCurrentGame");
            Buttons(backpack._quitConfirmOverlay.transform, backpack, "OnQuitGameNoPressed");
            State(states.Backpack, "Backpack", backpack);

            // Caption hands back the panel it labelled, so it can be passed straight to State.
            State(states.PreFinalResult, "PreFinalResult", Caption(Panel<GuiEmptyPanel>("PreFinalResult"), "ui.prefinalresult"));
            GuiBossDefeated bossDefeated = Panel<GuiBossDefeated>("BossDefeated");
            // The defeat banner gets a startup finish time of 2.5 and the boss-fight banner a
            // display time of 2. Both are set before the banner is captioned and registered.
            bossDefeated._startupFinishTime = 2.5f;
            State(states.BossDefeated, "BossDefeated", Caption(bossDefeated, "ui.bossdefeated"));
            GuiBossFight bossFight = Panel<GuiBossFight>("BossFight");
            bossFight._displayTime = 2f;
            State(states.BossFight, "BossFight", Caption(bossFight, "ui.bossfight"));

            GuiEmptyPanel finalResult = Panel<GuiEmptyPanel>("FinalResult");
            Gui.PlayerInfo.FinalResult.GuiPlayerScore score = Child<Gui.PlayerInfo.FinalResult.GuiPlayerScore>(finalResult.transform, "Score");
            score._scoreText = Label(score, "Score");
            Gui.PlayerInfo.FinalResult.GuiPlayerFloor floor = Child<Gui.PlayerInfo.FinalResult.GuiPlayerFloor>(finalResult.transform, "Floor");
            floor._floorReachedText = Label(floor, "Floor");
            Gui.PlayerInfo.FinalResult.GuiPlayerAnimalsFreed animals = Child<Gui.PlayerInfo.FinalResult.GuiPlayerAnimalsFreed>(finalResult.transform, "AnimalsFreed");
            animals._animalsFreedText = Label(animals, "AnimalsFreed");
            // Total mode shows the all-time card progress. The advanced panel below reuses the
            // same views in Current mode.
            ProgressViews(finalResult, Gui.PlayerInfo.FinalResult.GuiPlayerProgressAbstract.DisplayProgress.Total);
            Child<Gui.PlayerInfo.FinalResult.GuiPlayerSubmitScore>(finalResult.transform, "SubmitScore");
            RankingButton(finalResult.transform);
            // The final results offer retry, more and finish, all handled by _game.
            Buttons(finalResult.transform, _game, "OnRetryGame", "OnFinalResultMore", "OnFinishCurrentGame");
            State(states.FinalResult, "FinalResult", finalResult);
            // "More": the same views for this game's cards only.
            GuiEmptyPanel finalResultAdvanced = Panel<GuiEmptyPanel>("FinalResultAdvanced");
            ProgressViews(finalResultAdvanced, Gui.PlayerInfo.FinalResult.GuiPlayerProgressAbstract.DisplayProgress.Current);
            // From the advanced view, finish ends the game and back pops the state to the final
            // result.
            Buttons(finalResultAdvanced.transform, _game, "OnFinishCurrentGame", "OnBackPressedPopState");
            State(states.FinalResultAdvanced, "FinalResultAdvanced", finalResultAdvanced);

            // The tutorial is built last, with the hud.
            BuildTutorialStates(states, hud);
        }

        /// <summary>A bar's info box: a widget anchored to the bar, hidden until the bar is held.</summary>
        private static void InfoBox(GameObject info, Component bar)
        {
            // Only the left anchor is set, and it targets the bar's transform. The box starts
            // inactive until something switches it on.
            info.AddComponent<UIWidget>().leftAnchor.target = bar.transform;
            info.SetActive(false);
        }

        /// <summary>A label on the panel; with a key it shows that localisation, without one the text the code writes.</summary>
        private static UILabel Label(Component panel, string name, string key = null)
        {
            UILabel label = Child<UILabel>(panel.transform, name);
            // A null key becomes the empty string, so a label built without a key carries no
            // localisation key. The child needs a UILocalize component, because its key is set
            // directly.
            label.GetComponent<UILocalize>().key = key ?? string.Empty;
            return label;
        }

        /// <summary>
        /// Sets the panel's Caption child to the given localisation key and returns the same panel
        /// for inline use.
        /// </summary>
        private static Component Caption(Component panel, string key)
        {
            Label(panel, "Caption", key);
            return panel;
        }

        /// <summary>The cards seen as a bar (count and share) and as a circle (seen, right, always right).</summary>
        private static void ProgressViews(Component panel, Gui.PlayerInfo.FinalResult.GuiPlayerProgressAbstract.DisplayProgress mode)
        {
            Gui.PlayerInfo.FinalResult.GuiPlayerProgressBar bar = Child<Gui.PlayerInfo.FinalResult.GuiPlayerProgressBar>(panel.transform, "ProgressBar");
            // Both views get the same mode, so the bar and the circle always show the same span,
            // total or current.
            bar._current = mode;
            bar._results = Label(bar, "Cards");
            bar._progressBar = Child<UIProgressBar>(bar.transform, "Bar");
            Gui.PlayerInfo.FinalResult.GuiPlayerProgressCircle circle = Child<Gui.PlayerInfo.FinalResult.GuiPlayerProgressCircle>(panel.transform, "ProgressCircle");
            circle._current = mode;
            circle._results = Label(circle, "Rings");
            // The circle's three sprites map to seen, right and always right, in that order.
            circle._spritePool = Child<UISprite>(circle.transform, "Seen");
            circle._spriteCorrect = Child<UISprite>(circle.transform, "Right");
            circle._spriteBest = Child<UISprite>(circle.transform, "AlwaysRight");
        }
    }
}
