/*
 * Tests that drive a whole game through GameRun's typed commands ("swipe", "map", "click", "wait",
 * "pinch"), read the printed map and screen text the way a player reads the screen, and assert on
 * game state, screen text, the save file and the engine log. Grid, At and Unseen parse the map
 * text. FreeSwipe, Free, Monster and Toward choose single moves, and FirstSwipe finds the first
 * swipe of a shortest path. Autoplay repeats one state-specific action until a condition holds,
 * and tests can swap its _goal and _answerRight delegates in the middle of a run. Every test runs
 * NewGame first, because the floor and hero exist only after that script.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MathExtension;
using Model.Dungeon;
using Model.RPG.Characters;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Jobs 6, 7, 13, 14 and 26: exploring a floor, chests, floors and bosses, defeat and the final
    /// result, pinch zoom. Each game starts with host/newgame.txt's commands (menu, a server package, Play).
    /// The floors are random, so a test reads the floor to choose its swipes, as a player looks
    /// at the screen; Autoplay plays on through fights, upgrades and floors where a test needs it.
    /// </summary>
    public class ExploreTests
    {
        /// <summary>
        /// The four unit moves and their command names; up is +y, which matches At counting rows
        /// from the bottom. Order matters: OrderBy is stable, so FreeSwipe breaks distance ties
        /// toward earlier entries, and FirstSwipe explores neighbours in this order.
        /// </summary>
        private static readonly (int2 delta, string name)[] Swipes = { (new int2(0, 1), "up"), (new int2(0, -1), "down"), (new int2(-1, 0), "left"), (new int2(1, 0), "right") };

        /// <summary>
        /// One swipe is one round: the hero moves one cell, more of the map is revealed, and the
        /// monsters take their turn.
        /// </summary>
        [Fact]
        public void SwipesMoveTheHeroTheViewFollowsAndMonstersTakeTheirTurns()
        {
            using (GameRun run = new GameRun())
            {
                run.Run(NewGame());
                Assert.Same(run.Game._gameStates.Explore, run.State);
                DungeonFloor floor = run.Game.GetDungeonFloor;
                DungeonCharacter hero = floor.GetLocalPlayer;
                // The test treats the floor's first beast as the Maki that it watches throughout.
                DungeonCharacter maki = floor.GetBeasts[0];
                string before = run.Run("map");
                // Monsters show after their first round; the exit's door is shut while chests remain.
                Assert.DoesNotContain(Grid(before), row => row.Contains('m'));
                Assert.Equal('+', At(before, run.Game.CurrentFloorSettings.exit));

                int2 start = hero._position;
                (int2 delta, string name) step = FreeSwipe(floor, start + new int2(0, 3));
                run.Run("swipe " + step.name);
                string after = run.Run("map");
                Assert.Equal(start + step.delta, hero._position);
                Assert.Equal('@', At(after, hero._position));
                // Unseen counts blank cells, and a step reveals new cells, so the count must drop;
                // both maps form the failure message.
                Assert.True(Unseen(after) < Unseen(before), before + after);
                // After one swipe the monster has had exactly one round.
                Assert.Equal(1, maki._age);
                // The char must be in "m ": either the monster shows, or its cell is still blank
                // and unseen.
                Assert.Contains(At(after, maki._position), "m ");

                // The Maki comes toward the hero once it sees him (6 cells).
                int2 shown = maki._position;
                // Up to 16 harmless swipes aimed at the monster's cell, stopping as soon as it
                // moves.
                for (int i = 0; i < 16 && maki._position == shown; i++)
                {
                    run.Run("swipe " + FreeSwipe(floor, maki._position).name);
                }
                Assert.NotEqual(shown, maki._position);
                // It moved closer: the squared distance to the hero shrank.
                Assert.True((maki._position - hero._position).SquareLength < (shown - hero._position).SquareLength);
                Assert.Contains(At(run.Run("map"), maki._position), "m ");
                Adapter.Floors.DungeonFloorAdapter adapters = run.Game.GetFloorAdapter;
                // The monster's adapter must pick the player's adapter as its nearest enemy.
                Assert.Same(adapters.GetPlayer, adapters.GetCharacterAdapter(maki._character).GetNearestEnemy());
            }
        }

        /// <summary>
        /// A tap on a free neighbouring cell must produce a planned walk from the hero's cell to
        /// that cell.
        /// </summary>
        [Fact]
        public void ATapPlansTheAutoWalkToTheTappedTile()
        {
            using (GameRun run = new GameRun())
            {
                run.Run(NewGame());
                DungeonFloor floor = run.Game.GetDungeonFloor;
                int2 hero = floor.GetLocalPlayer._position;
                int2 tapped = hero + FreeSwipe(floor, hero).delta;
                var walk = new Tools.InputStyle.AutoWalkInputStyle { _input = new Tap(tapped), _dungeonFloorAdapter = run.Game.GetFloorAdapter };
                // Every other tap aims one tile beside the tapped one.
                walk.GetGesture(hero);
                // The second gesture is the one checked; after it the path holds exactly the
                // hero's cell and the tapped one.
                walk.GetGesture(hero);
                Assert.Equal(new[] { hero, tapped }, walk.OverrideWalkpath);
            }
        }

        /// <summary>A finger on the centre of the cell.</summary>
        private sealed class Tap : Tools.Input.AbstractInput
        {
            public Tap(int2 cell)
            {
                // A grid cell (x, y) maps to world (x, 0, y): the map's y is the world's z.
                _newWorldPos = new UnityEngine.Vector3(cell.x, 0, cell.y);
            }

            public override Tools.Input.InputGesture GetInputGesture(int2 positionOnMap)
            {
                // Every position reports a click, so the walk style sees only taps.
                return Tools.Input.InputGesture.Click;
            }
        }

        [Fact]
        public void PinchingZoomsTheCameraWithinItsLimits()
        {
            using (GameRun run = new GameRun())
            {
                run.Run(NewGame());
                // The camera starts at size 6.
                Assert.Contains("floor 1, camera size 6\n", run.Run("map"));
                run.Run("pinch in");
                Assert.Contains("camera size 4.4\n", run.Run("map"));
                run.Run("pinch in", "pinch in");
                // Three pinches in stop at 3 and five pinches out stop at 10, the limits the test
                // name refers to.
                Assert.Contains("camera size 3\n", run.Run("map"));
                run.Run("pinch out", "pinch out", "pinch out", "pinch out", "pinch out");
                Assert.Contains("camera size 10\n", run.Run("map"));
                // A swipe right after a pinch moves the hero.
                DungeonCharacter hero = run.Game.GetDungeonFloor.GetLocalPlayer;
                (int2 delta, string name) step = FreeSwipe(run.Game.GetDungeonFloor, hero._position);
                int2 start = hero._position;
                // The pinch and the swipe go in one Run call, so the swipe comes directly after
                // the pinch.
                run.Run("pinch in", "swipe " + step.name);
                Assert.Equal(start + step.delta, hero._position);
            }
        }

        [Fact]
        public void AMonsterChestLetsMonstersOutAndAQuizChestRunsTheMatchingQuizThenUpgrades()
        {
            using (GameRun run = new GameRun())
            {
                run.Run(NewGame());
                Autoplay play = new Autoplay(run);
                bool monsterChest = false, quizChest = false;
                // Until both have opened: fights first; a quiz chest waits for three cards in the pool.
                play._goal = floor => play.Beasts(floor).Concat(Chests(floor, !monsterChest, !quizChest && MasterManager.Quiz.NumberOfCardsInPool() >= 3));
                for (int i = 0; i < 4000 && !(monsterChest && quizChest); i++)
                {
                    DungeonFloor floor = run.Game.GetDungeonFloor;
                    int2 hero = floor.GetLocalPlayer._position;
                    // A chest counts only in Explore, next to the hero (AbsLength 1), and with no
                    // shown monster down that line, since that swipe would attack instead of
                    // opening.
                    DungeonItem chest = run.State != run.Game._gameStates.Explore ? null
                        : floor.GetItems.Find(item => (item._position - hero).AbsLength == 1 && !Monster(floor, hero, item._position - hero));
                    if (chest != null && chest._item.Type == Model.RPG.Items.Item.ItemType.MonsterChest && !monsterChest)
                    {
                        int beasts = floor.GetBeasts.Count;
                        Open(run, chest);
                        Assert.DoesNotContain(chest, floor.GetItems);
                        // Opening releases exactly the floor setting's number of chest monsters.
                        Assert.Equal(beasts + run.Game.CurrentFloorSettings.NumMonstersInChest, floor.GetBeasts.Count);
                        Assert.Contains("button Upgrade0", run.Screen());
                        monsterChest = true;
                    }
                    else if (chest != null && chest._item.Type == Model.RPG.Items.Item.ItemType.QuizChest && !quizChest && MasterManager.Quiz.NumberOfCardsInPool() >= 3)
                    {
                        Open(run, chest);
                        Assert.Contains("[MatchingQuiz]", run.Screen());
                        // Three distinct cards, though the pool may hold just three.
                        Assert.Equal(3, run.Screen().Split('\n').Where(line => line.Contains("button Left")).Select(line => line.Substring(line.IndexOf('"'))).Distinct().Count());
                        // _answerRight is still the default (always true), so the quiz should
                        // succeed.
                        Assert.True(play.Until(() => run.State != run.Game._gameStates.Quiz));
                        Assert.True(run.Game._gameStates.Quiz._quizResult.didSucceed);
                        // Half a second lets the upgrade offers appear.
                        run.Run("wait 0.5");
                        Assert.Contains("button Upgrade0", run.Screen());
                        quizChest = true;
                    }
                    else
                    {
                        // Otherwise play on: other chests, the stairs, and Retry after a defeat.
                        play.Act(fallback: true);
                    }
                }
                Assert.True(monsterChest && quizChest);
            }
        }

        [Fact]
        public void StairsOpenOnceTheChestsAreOpenTheGameIsSavedAndTheBossFloorEndsWithUpgrades()
        {
            using (GameRun run = new GameRun())
            {
                run.Run(NewGame());
                Autoplay play = new Autoplay(run);
                // Path of the save file, which must not exist until floor 1 is left.
                string save = SaveAndLeaderboardTests.SaveFile(run._dataFolder);
                bool bossDefeated = false;
                // Up to six games; a defeat clicks Retry and starts the loop again.
                for (int game = 0; game < 6 && !bossDefeated; game++)
                {
                    DungeonFloor floor = run.Game.GetDungeonFloor;
                    // Waits until the floor no longer has a limit; Autoplay walks to the exit only
                    // in that case.
                    Assert.True(play.Until(() => !run.Game.CurrentFloorSettings.hasLimit || play.Over));
                    if (play.Over)
                    {
                        run.Run("click OnRetryGame", "wait 2");
                        continue;
                    }
                    // All chests are open: the exit's door opens onto the stairs.
                    Assert.Equal(1, floor._currentFloor);
                    Assert.Equal('>', At(run.Run("map"), run.Game.CurrentFloorSettings.exit));
                    Assert.False(File.Exists(save));
                    // Autoplay's fallback now walks to the exit, taking the stairs to floor 2.
                    Assert.True(play.Until(() => floor._currentFloor == 2 || play.Over));
                    if (play.Over)
                    {
                        run.Run("click OnRetryGame", "wait 2");
                        continue;
                    }
                    Assert.Contains("[BossFight]", run.Screen());
                    Assert.Contains("A boss blocks the way!", run.Screen());
                    // Reaching floor 2 has written a non-empty save.
                    Assert.True(new FileInfo(save).Length > 0);
                    // the hero starts at age 2; the steps of floor 1 are his age at its end less 2
                    Assert.Contains(" steps=" + (Core.Game.GetScoreData._stepsTaken - 2) + "\n", run.Log);
                    // Floor 2 is the boss floor and holds a Troll.
                    Assert.Contains("Troll", floor.GetBeasts.ConvertAll(b => b._character.Name));
                    Assert.True(play.Until(() => run.State == run.Game._gameStates.BossDefeated || play.Over));
                    if (play.Over)
                    {
                        run.Run("click OnRetryGame", "wait 2");
                        continue;
                    }
                    Assert.Contains("The boss is defeated!", run.Screen());
                    Assert.DoesNotContain("Troll", floor.GetBeasts.ConvertAll(b => b._character.Name));
                    // Three seconds take BossDefeated on to the Upgrade state.
                    run.Run("wait 3");
                    Assert.Same(run.Game._gameStates.Upgrade, run.State);
                    Assert.Contains("button Upgrade0", run.Screen());
                    bossDefeated = true;
                }
                Assert.True(bossDefeated);
            }
        }

        [Fact]
        public void DefeatShowsTheFinalResultWithRetryMoreAndFinish()
        {
            using (GameRun run = new GameRun())
            {
                run.Run(NewGame());
                Autoplay play = new Autoplay(run);
                Player hero = CombatTests.Hero;
                // Free one animal, then let the monsters win.
                play._answerRight = () => hero.AnimalsFreed == 0;
                // Autoplay has no branch for PreFinalResult; it just waits there, and the loop
                // stops on reaching it.
                Assert.True(play.Until(() => run.State == run.Game._gameStates.PreFinalResult));
                Assert.Contains("You were defeated.", run.Screen());
                Assert.Equal(0, hero.Hitpoints.Current);
                // These waits move from PreFinalResult to the FinalResult screen.
                run.Run("wait 2", "wait 5");
                string screen = run.Screen();
                Assert.Contains("[FinalResult]", screen);
                Assert.Contains("Score: " + hero.Score + "\n", screen);
                Assert.True(hero.Score > 0 && hero.AnimalsFreed > 0);
                Assert.Contains("Floor: " + run.Game.GetDungeonFloor._currentFloor + "\n", screen);
                Assert.Contains("AnimalsFreed: " + hero.AnimalsFreed + "\n", screen);
                // The expected bar and rings are recomputed from the quiz stats, as Progress
                // describes.
                Assert.Contains(Progress(MasterManager.Quiz.GetQuizcardStatsList()), screen);

                run.Run("click OnFinalResultMore", "wait 5");
                Assert.Contains("[FinalResultAdvanced]", run.Screen());
                Assert.Contains(Progress(Core.Game.GetScoreData.GetQuizcardStatsList()), run.Screen());
                run.Run("click OnBackPressedPopState");
                Assert.Same(run.Game._gameStates.FinalResult, run.State);
                // A circle set to the stored progress shows the share of cards seen, with no stats for its inner rings.
                Gui.PlayerInfo.FinalResult.GuiPlayerProgressCircle circle = UnityEngine.GameObject.Find("FinalResult/ProgressCircle").GetComponent<Gui.PlayerInfo.FinalResult.GuiPlayerProgressCircle>();
                circle._current = Gui.PlayerInfo.FinalResult.GuiPlayerProgressAbstract.DisplayProgress.Cached;
                circle.enabled = false;
                circle.enabled = true;
                string id = Gui.Menu.Package.GuiPackageButton._last._packageId;
                // Stored share of cards seen, rounded up: 7 of 20 gives 35, 7 of 30 gives 23.3 and
                // so 24.
                int stored = UnityEngine.Mathf.CeilToInt(100 * ((float)MasterManager.Packages.GetPackageProgress(id) / MasterManager.Packages.GetPackageNumCards(id)));
                Assert.Contains("Rings: " + stored + "% of the cards seen / 0% answered right / 0% always right", run.Run("wait 5", "screen"));
                // The circle goes back to showing the total.
                circle._current = Gui.PlayerInfo.FinalResult.GuiPlayerProgressAbstract.DisplayProgress.Total;

                // Retry gives a fresh game on floor 1 with full hit points and score 0.
                run.Run("click OnRetryGame", "wait 2");
                Assert.Same(run.Game._gameStates.Explore, run.State);
                Assert.Contains("floor 1,", run.Run("map"));
                hero = CombatTests.Hero;
                Assert.Equal(hero.Hitpoints.Max, hero.Hitpoints.Current);
                Assert.Equal(0, hero.Score);

                // Every answer is now wrong. Until checks its condition before each action, so it
                // stops on FinalResult before Act's fallback could click Retry.
                play._answerRight = () => false;
                Assert.True(play.Until(() => run.State == run.Game._gameStates.FinalResult));
                // Finishing returns to the menu, and the steps taken stay recorded.
                run.Run("click OnFinishCurrentGame");
                Assert.Same(run.Game._gameStates.Menu, run.State);
                Assert.True(Core.Game.GetScoreData._stepsTaken > 0);
                Assert.Contains("button OnMenuNewGame", run.Screen());
            }
        }

        /// <summary>Swipes onto the chest next to the hero; a swipe made while the monsters still move is not taken, so again.</summary>
        private static void Open(GameRun run, DungeonItem chest)
        {
            // The swipe command is fixed once; the chest is orthogonally next to the hero, or
            // Toward throws.
            DungeonFloor floor = run.Game.GetDungeonFloor;
            string swipe = "swipe " + Toward(floor.GetLocalPlayer._position, chest._position);
            // At most five tries, stopping once the chest is gone or another state (a fight, a
            // quiz) has taken over.
            for (int i = 0; i < 5 && floor.GetItems.Contains(chest) && run.State == run.Game._gameStates.Explore; i++)
            {
                run.Run(swipe);
            }
            // One second for whatever the chest opens to appear.
            run.Run("wait 1");
        }

        /// <summary>The bar and the circle as GuiPlayerProgressBar/Circle show the cards' stats once their animation ends.</summary>
        private static string Progress(List<Model.Quiz.QuizSelection.QuizcardStats> stats)
        {
            int cards = MasterManager.Quiz.CurrentPackage.Cards.Count;
            // Cards seen is the share of the package's cards that have stats.
            float seen = stats.Count / (float)cards;
            float right = 0f;
            float flawless = 0f;
            // Only tested cards add to the sums, but both sums are divided by all cards with
            // stats, untested ones included.
            foreach (Model.Quiz.QuizSelection.QuizcardStats card in stats.FindAll(s => s.tested > 0))
            {
                right += card.correct / (float)card.tested;
                flawless += card.correctRun == card.tested ? 1 : 0;
            }
            // With no stats, Max(1, …) makes both shares 0 instead of dividing by zero.
            right /= Math.Max(1, stats.Count);
            flawless /= Math.Max(1, stats.Count);
            // The bar rounds to nearest and the rings round up. With 4 stats of 10 cards, one card
            // 1/2 right and one 3/3: bar 40, rings 40 / ceil(37.5)=38 / 25.
            return "Cards: " + stats.Count + "/" + cards + "\n  Bar: " + UnityEngine.Mathf.RoundToInt(seen * 100f) + "%\n  Rings: " + UnityEngine.Mathf.CeilToInt(100f * seen)
                + "% of the cards seen / " + UnityEngine.Mathf.CeilToInt(100f * right) + "% answered right / " + UnityEngine.Mathf.CeilToInt(100f * flawless) + "% always right";
        }

        /// <summary>host/newgame.txt's commands.</summary>
        private static string[] NewGame()
        {
            return GameRun.Script("newgame.txt");
        }

        /// <summary>The map's rows, north first.</summary>
        private static string[] Grid(string map)
        {
            string[] lines = map.Split('\n');
            // The grid starts after the "floor …" header line; with no header, FindIndex gives -1
            // and the grid starts at the first line.
            int start = Array.FindIndex(lines, line => line.StartsWith("floor "));
            // It ends before the "hero …" line.
            return lines.Skip(start + 1).TakeWhile(line => !line.StartsWith("hero ")).ToArray();
        }

        private static char At(string map, int2 position)
        {
            string[] grid = Grid(map);
            // Rows are printed north first, so y counts from the last row: with 20 rows, y = 0 is
            // row 19.
            return grid[grid.Length - 1 - position.y][position.x];
        }

        private static int Unseen(string map)
        {
            // A blank marks a cell not yet seen.
            return Grid(map).Sum(row => row.Count(c => c == ' '));
        }

        /// <summary>The swipe from a cell to the one next to it.</summary>
        internal static string Toward(int2 from, int2 to)
        {
            // First throws if the cells are not orthogonal neighbours.
            return Swipes.First(swipe => from + swipe.delta == to).name;
        }

        /// <summary>A swipe onto a free cell that attacks nobody (no shown monster down its line), nearest the target first.</summary>
        private static (int2 delta, string name) FreeSwipe(DungeonFloor floor, int2 target)
        {
            int2 hero = floor.GetLocalPlayer._position;
            // Both the cell stepped onto and the whole line are checked; First throws when no
            // swipe qualifies.
            return Swipes.Where(swipe => Free(floor, hero + swipe.delta) && !Monster(floor, hero, swipe.delta))
                .OrderBy(swipe => (target - (hero + swipe.delta)).SquareLength).First();
        }

        /// <summary>A cell the hero can step onto: floor, nobody on it, no item.</summary>
        internal static bool Free(DungeonFloor floor, int2 cell)
        {
            // The bounds test runs first, and && then keeps the other queries to cells inside the
            // map.
            return !floor._map.IsOutOfBounds(cell.x, cell.y) && floor.IsFloorPathAt(cell) && !floor.HasCharacterAtPosition(cell) && !floor.HasItemsAtPosition(cell);
        }

        /// <summary>A shown monster down the line from the cell, before anything blocks it (as SwipeInputStyle looks).</summary>
        private static bool Monster(DungeonFloor floor, int2 from, int2 delta)
        {
            // Scans from the neighbouring cell outward until the map edge or the first non-floor
            // cell.
            for (int2 cell = from + delta; !floor._map.IsOutOfBounds(cell.x, cell.y); cell += delta)
            {
                DungeonCharacter character = floor.GetCharacterAtPosition(cell);
                // A character with age 0 (not shown yet) neither counts nor ends the scan; the
                // character test runs before the floor test.
                if (character != null && character._age > 0)
                {
                    return true;
                }
                if (!floor.IsFloorPathAt(cell))
                {
                    return false;
                }
            }
            return false;
        }

        private static IEnumerable<int2> Chests(DungeonFloor floor, bool monster, bool quiz)
        {
            // Monster chests follow the first flag, and every other item follows the quiz flag.
            return floor.GetItems.Where(item => item._item.Type == Model.RPG.Items.Item.ItemType.MonsterChest ? monster : quiz).Select(item => item._position);
        }

        /// <summary>
        /// Plays by what is on screen: walks (swipes) toward the goal, attacks a monster in line,
        /// clicks through encounters and upgrades (health first), answers quizzes (right or
        /// wrong as asked) and, when the goal is empty, opens the floor and takes the stairs.
        /// </summary>
        private sealed class Autoplay
        {
            private readonly GameRun _run;
            /// <summary>
            /// Asked once per quiz action; the default always answers right.
            /// </summary>
            public Func<bool> _answerRight = () => true;
            public Func<DungeonFloor, IEnumerable<int2>> _goal;

            public Autoplay(GameRun run)
            {
                _run = run;
                // The default goal is every solid beast, so play heads into fights.
                _goal = floor => Beasts(floor);
            }

            public bool Over
            {
                // The game is over when FinalResult is the top state.
                get { return _run.State == _run.Game._gameStates.FinalResult; }
            }

            public bool Until(Func<bool> done, int actions = 3000)
            {
                // The condition is checked before every action, and its final value is returned
                // after at most the given number of actions.
                for (int i = 0; i < actions && !done(); i++)
                {
                    Act(fallback: true);
                }
                return done();
            }

            public IEnumerable<int2> Beasts(DungeonFloor floor)
            {
                // Only solid beasts are goals.
                return floor.GetBeasts.Where(beast => beast._character.IsSolid).Select(beast => beast._position);
            }

            /// <summary>One action for the state on top; false when nothing fits (Explore with no way to the goal).</summary>
            public bool Act(bool fallback = false)
            {
                GameState.AbstractGameState state = _run.State;
                Core.Game game = _run.Game;
                if (state == game._gameStates.Explore)
                {
                    DungeonFloor floor = game.GetDungeonFloor;
                    // An attack in a clear line comes first; otherwise the first step toward the
                    // nearest goal.
                    string swipe = InLine(floor) ?? Walk(floor, _goal(floor));
                    if (swipe == null && fallback)
                    {
                        // Fallbacks in order: walk to any item, walk to the exit once the floor
                        // has no limit, then any free swipe. That last target is the hero's own
                        // cell, so every candidate ties and Swipes order decides; First throws if
                        // none is free.
                        swipe = Walk(floor, floor.GetItems.Select(item => item._position)) ?? (game.CurrentFloorSettings.hasLimit ? null : Walk(floor, new[] { game.CurrentFloorSettings.exit }))
                            ?? FreeSwipe(floor, floor.GetLocalPlayer._position).name;
                    }
                    if (swipe == null)
                    {
                        // Reached only without fallback, when no goal is reachable.
                        return false;
                    }
                    _run.Run("swipe " + swipe);
                }
                else if (state == game._gameStates.FirstEncounter)
                {
                    _run.Run("click OnOkButtonPressed");
                }
                else if (state == game._gameStates.QuestionsAdded)
                {
                    _run.Run("click OnBackPressedPopState");
                }
                else if (state == game._gameStates.Quiz)
                {
                    Answer(game._gameStates.Quiz.GetCurrentQuiz);
                }
                else if (state == game._gameStates.Upgrade)
                {
                    // The offered upgrades are the indented "button Upgrade…" screen lines,
                    // excluding those that mention AnimationStop.
                    string[] offers = _run.Screen().Split('\n').Where(line => line.StartsWith("  button Upgrade") && !line.Contains("AnimationStop")).ToArray();
                    // Preference is Full health, then More hit points, and "" then matches any
                    // offer, so the first one is taken.
                    string offer = new[] { "Full health", "More hit points", "" }.Select(wish => offers.FirstOrDefault(line => line.Contains(wish))).FirstOrDefault(line => line != null);
                    // "  button Upgrade0 …" split on spaces gives "", "", "button", "Upgrade0", so
                    // index 3 is the button name; with no offer it waits.
                    _run.Run(offer == null ? "wait 0.2" : "click " + offer.Split(' ')[3], "wait 1");
                }
                else if (state == game._gameStates.FinalResult && fallback)
                {
                    // Retry only with fallback, so Until can stop on FinalResult first.
                    _run.Run("click OnRetryGame", "wait 2");
                }
                else
                {
                    // Every other state (encounter animations, boss messages) is waited through.
                    _run.Run("wait 0.5");
                }
                return true;
            }

            private void Answer(Gui.Quiz.GuiAbstractQuiz quiz)
            {
                // Read even when the quiz is null and only a wait follows.
                bool right = _answerRight();
                if (quiz == null)
                {
                    _run.Run("wait 0.1");
                }
                else if (quiz is Gui.Quiz.OneOfFour.GuiOneOfFourQuiz)
                {
                    // The player knows the cards: the right answer is the one whose card is the question's.
                    Gui.Quiz.GuiQuizButton correct = CombatTests.Right();
                    // A wrong answer takes the next button by the digit at index 6: "Answer2"
                    // gives (2+1)%4 = "Answer3", and "Answer3" wraps to "Answer0". With no right
                    // button found, it waits.
                    _run.Run(correct == null || Host.Program.FindButton(correct.name) == null ? "wait 0.1" : "click " + (right ? correct.name : "Answer" + ((correct.name[6] - '0' + 1) % 4)), "wait 0.5");
                }
                else
                {
                    // Only buttons the host can find are used.
                    Gui.Quiz.Matching.GuiMatchingButton[] buttons = quiz.GetComponentsInChildren<Gui.Quiz.Matching.GuiMatchingButton>().Where(button => Host.Program.FindButton(button.name) != null).ToArray();
                    Gui.Quiz.Matching.GuiMatchingButton left = buttons.FirstOrDefault(button => button._left);
                    // A right answer pairs the left button with one of the same card index, a
                    // wrong answer with one of a different index.
                    Gui.Quiz.Matching.GuiMatchingButton other = left == null ? null : buttons.FirstOrDefault(button => !button._left && (button._cardIndex == left._cardIndex) == right);
                    // Both clicks are skipped, and only waits run, when no pair is found.
                    _run.Run(other == null ? "wait 0.1" : "click " + left.name, other == null ? "wait 0.1" : "click " + other.name, "wait 0.5");
                }
            }

            /// <summary>Toward the monster with the most hit points in a clear straight line (the swipe attacks it).</summary>
            private static string InLine(DungeonFloor floor)
            {
                int2 hero = floor.GetLocalPlayer._position;
                string best = null;
                // The bar starts at 0, so a monster at 0 current hit points is never chosen, and
                // the strict > keeps the earlier swipe on a tie.
                int hitpoints = 0;
                foreach ((int2 delta, string name) swipe in Swipes)
                {
                    for (int2 cell = hero + swipe.delta; !floor._map.IsOutOfBounds(cell.x, cell.y) && floor.IsFloorPathAt(cell); cell += swipe.delta)
                    {
                        DungeonCharacter character = floor.GetCharacterAtPosition(cell);
                        // Only a shown, solid monster with more hit points than the best so far.
                        if (character != null && character._age > 0 && character._character.IsSolid && character._character.Hitpoints.Current > hitpoints)
                        {
                            best = swipe.name;
                            hitpoints = character._character.Hitpoints.Current;
                        }
                        // Any character or item ends that line, so a monster behind it is not a
                        // target.
                        if (character != null || floor.HasItemsAtPosition(cell))
                        {
                            break;
                        }
                    }
                }
                return best;
            }

            /// <summary>The first swipe of a shortest walk over free cells to one of the goal cells (the last swipe enters it).</summary>
            private static string Walk(DungeonFloor floor, IEnumerable<int2> goals)
            {
                // The goal cell need not be free (a monster or chest cell): FirstSwipe tests
                // isGoal before passable.
                return FirstSwipe(floor, new HashSet<int2>(goals).Contains, cell => Free(floor, cell));
            }
        }

        /// <summary>The first swipe of a shortest walk over cells that passable accepts to one that isGoal accepts (the last swipe enters it).</summary>
        internal static string FirstSwipe(DungeonFloor floor, Predicate<int2> isGoal, Predicate<int2> passable)
        {
            int2 start = floor.GetLocalPlayer._position;
            // Maps each visited cell to the first swipe of the path that reached it; the start
            // maps to null.
            Dictionary<int2, string> first = new Dictionary<int2, string> { { start, null } };
            Queue<int2> queue = new Queue<int2>(new[] { start });
            while (queue.Count > 0)
            {
                int2 cell = queue.Dequeue();
                foreach ((int2 delta, string name) swipe in Swipes)
                {
                    int2 next = cell + swipe.delta;
                    // Visited and off-map cells are skipped, so each cell is queued at most once.
                    if (first.ContainsKey(next) || floor._map.IsOutOfBounds(next.x, next.y))
                    {
                        continue;
                    }
                    if (isGoal(next))
                    {
                        // From the start cell, first[cell] is null, so the swipe itself is
                        // returned; a path up then right to the goal returns "up".
                        return first[cell] ?? swipe.name;
                    }
                    if (passable(next))
                    {
                        // Breadth-first order makes the first path to any cell a shortest one,
                        // with ties going to Swipes order.
                        first[next] = first[cell] ?? swipe.name;
                        queue.Enqueue(next);
                    }
                }
            }
            // Null when no goal is reachable over passable cells.
            return null;
        }
    }
}
