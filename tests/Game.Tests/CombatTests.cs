/*
 * Plays whole games through GameRun's text commands (click, press, release, wait, swipe, map) and
 * checks both the text screen and the model objects behind it. Start opens a new game on the
 * animals package at a chosen difficulty. Some finds or spawns a monster, Engage walks to it
 * through PlayTowards until its quiz shows answers, and PlayTowards answers every quiz on the way
 * correctly, so those fights are won. Right and Wrong pick answer buttons from the quiz on screen,
 * Stats reads a card's counters from MasterManager.Quiz, and Give applies upgrades directly. Hero
 * and Quiz are read again from the floor singleton and from the scene each time they are used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gui.Quiz;
using Gui.Quiz.OneOfFour;
using MathExtension;
using Model.Dungeon;
using Model.Quiz.QuizSelection;
using Model.RPG.Characters;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Jobs 8 to 12, 22 and 24: fighting by quiz, the quiz rules, question and dungeon skills,
    /// upgrades, card media and info while held, played on the server's package "animals" (image and audio cards).
    /// </summary>
    public class CombatTests
    {
        [Fact]
        public void FightingAMonsterByQuiz()
        {
            using (GameRun run = Start())
            {
                DungeonCharacter maki = Some(run, "Maki");
                // A view without an Animator dies as well.
                View.Characters.DungeonCharacterView makiView = run.Game.GetFloorAdapter.GetCharacterAdapter(maki._character).GetDungeonView;
                makiView._animator = null;
                List<string> seen = Engage(run, maki);
                // Engaging passes the Maki's introduction, which names it, and a new-card screen,
                // and PlayTowards collects both.
                Assert.Contains(seen, s => s.StartsWith("[FirstEncounter]") && s.Contains("_characterName: Maki"));
                Assert.Contains(seen, s => s.StartsWith("[QuestionsAdded]"));
                string quiz = run.Screen();
                // The quiz screen lists the question button and four answers, Answer0 to Answer3.
                Assert.Contains("button Question \"", quiz);
                Assert.Contains("button Answer3 \"", quiz);

                // Wrong answers are blocked, while the Maki comes and hits back; it is not introduced again.
                int hp = Hero.Hitpoints.Current;
                // Keeps answering wrong until the hero first loses hitpoints; after eight fights
                // the test fails, so a Maki that never hits back cannot loop forever.
                for (int fight = 0; Hero.Hitpoints.Current == hp; fight++)
                {
                    Assert.True(fight < 8);
                    if (fight > 0)
                    {
                        Assert.DoesNotContain(Engage(run, maki), s => s.StartsWith("[FirstEncounter]"));
                    }
                    run.Run("click " + Wrong().name, "wait 3");
                    // A wrong answer does no damage, and the Maki stays at 2 hitpoints each time.
                    Assert.Equal(2, maki._character.Hitpoints.Current);
                }
                // The hero lost exactly the Maki's normal damage, from one hit.
                Assert.Equal(hp - maki._character.Damage._normal, Hero.Hitpoints.Current);

                // Right and fast: a critical hit (2) kills it; its experience (2) reaches the next level.
                Engage(run, maki);
                // With the experience 2 short of its maximum, the Maki's 2 points reach it: the
                // current value must read exactly 2 more and the level one higher.
                Hero.Experience._current = Hero.Experience._max - 2;
                int experience = Hero.Experience._current, score = Hero.Score, freed = Hero.AnimalsFreed, level = Hero.Level;
                run.Run("click " + Right().name, "wait 3");
                Assert.False(maki._alive);
                // The Maki's view is gone together with the killed Maki.
                Assert.True(makiView == null);
                Assert.Equal(experience + 2, Hero.Experience._current);
                Assert.Equal(level + 1, Hero.Level);
                Assert.Equal(freed + 1, Hero.AnimalsFreed);
                Assert.Equal(score + 2, Hero.Score);
                // The new score also shows on screen.
                Assert.Contains("Score: " + Hero.Score, run.Screen());

                // Another Maki: no first encounter, but a new card.
                seen = Engage(run, Some(run, "Maki"));
                Assert.DoesNotContain(seen, s => s.StartsWith("[FirstEncounter]") && s.Contains("_characterName: Maki"));
                Assert.Contains(seen, s => s.StartsWith("[QuestionsAdded]"));
            }
        }

        [Fact]
        public void AMonstersStatsTextMayStartWithWords()
        {
            // Overrides one English text so that words come before the hitpoints mark; the
            // expected line shows $hitpoints turned into the HP size markup and {0} into the
            // Maki's 2 hitpoints.
            Localization.Set("English", new Dictionary<string, string> { { "monster.stats", "Its strength: $hitpoints {0}" } });
            try
            {
                using (GameRun run = Start())
                {
                    Assert.Contains(Engage(run, Some(run, "Maki")), s => s.Contains("_characterStats: Its strength: HP:[size] [/size]2\n"));
                }
            }
            finally
            {
                // This runs in finally, so the override is not left behind for other tests when an
                // assert fails.
                Localization.Set("English", null);
            }
        }

        [Fact]
        public void AnswersAreMarkedCountedAndGiveGeniusPoints()
        {
            // A harder value of 1 is one step above easy.
            using (GameRun run = Start(1))
            {
                DungeonCharacter maki = Some(run, "Maki");
                Engage(run, maki);
                // Genius points start at 0 of 3, so the one point that a right answer gives reads
                // as 1.
                Hero.Geniuspoints.SetValue(0, 3);
                GuiQuizButton right = Right(), wrong = Wrong();
                int tested = Stats(right._cardIndex).tested, correct = Stats(right._cardIndex).correct;
                run.Run("click " + wrong.name);
                // The clicked wrong button turns red at once; the right one turns green only after
                // a short delay, so the screen is read again after 0.4 seconds.
                Assert.Contains("button " + wrong.name + " \"" + wrong.GetUILabel.text + "\" (red)", run.Screen());
                run.Run("wait 0.4");
                Assert.True(run.Screen().Contains("button " + right.name + " \"" + right.GetUILabel.text + "\" (green)"), run.Screen());
                run.Run("wait 3");
                // After a wrong answer the Maki keeps 2 hitpoints, the card counts one more test
                // but no more correct answers, and no genius point is won.
                Assert.Equal(2, maki._character.Hitpoints.Current);
                Assert.Equal(tested + 1, Stats(right._cardIndex).tested);
                Assert.Equal(correct, Stats(right._cardIndex).correct);
                Assert.Equal(0, Hero.Geniuspoints.Current);

                Engage(run, maki);
                Hero.Geniuspoints.SetValue(0, 3);
                right = Right();
                tested = Stats(right._cardIndex).tested;
                correct = Stats(right._cardIndex).correct;
                run.Run("click " + right.name);
                Assert.Contains("button " + right.name + " \"" + right.GetUILabel.text + "\" (green)", run.Screen());
                run.Run("wait 1");
                // A right answer adds one genius point, and the card gets one more test and one
                // more correct answer.
                Assert.Equal(1, Hero.Geniuspoints.Current);
                Assert.Equal(tested + 1, Stats(right._cardIndex).tested);
                Assert.Equal(correct + 1, Stats(right._cardIndex).correct);
            }
        }

        [Theory]
        [InlineData(0, false)]
        [InlineData(1, true)]
        public void TimeUpCountsAsWrongOnlyWhereTheDifficultyHasALimit(int harder, bool hasLimit)
        {
            using (GameRun run = Start(harder))
            {
                DungeonCharacter maki = Some(run, "Maki");
                Engage(run, maki);
                GuiQuizButton right = Right();
                int tested = Stats(right._cardIndex).tested, correct = Stats(right._cardIndex).correct;
                // Easy: 1.5 x 7 s, halting below a quarter; normal 7 s; hard 0.75 x 7 s.
                bool timeUp = false;
                // Up to 30 waits of half a second, 15 seconds in all, watch for the time-up label
                // while the quiz lasts; the 7 s limit of normal shows it well inside that.
                for (int i = 0; i < 30 && run.State == run.Game._gameStates.Quiz; i++)
                {
                    run.Run("wait 0.5");
                    timeUp |= run.Screen().Contains("[OneOfFourQuizTimeUp]\n  Label: Time is up!");
                }
                Assert.Equal(hasLimit, timeUp);
                if (hasLimit)
                {
                    // Two more seconds bring the game back to exploring; running out counts as a
                    // test but not as a correct answer, and the Maki is not hurt.
                    run.Run("wait 2");
                    Assert.Same(run.Game._gameStates.Explore, run.State);
                    Assert.Equal(correct, Stats(right._cardIndex).correct);
                    Assert.Equal(2, maki._character.Hitpoints.Current);
                }
                else
                {
                    // Right but slow (easy: halted below a quarter of the time): a normal hit (1).
                    Assert.True(Quiz._playerTimeBar.Progress > 0f);
                    // A view without an Animator is hit as well.
                    run.Game.GetFloorAdapter.GetCharacterAdapter(maki._character).GetDungeonView._animator = null;
                    // The slow right answer takes the Maki from 2 hitpoints to 1 and counts as
                    // correct.
                    run.Run("click " + right.name, "wait 3");
                    Assert.Equal(correct + 1, Stats(right._cardIndex).correct);
                    Assert.Equal(1, maki._character.Hitpoints.Current);
                }
                // Either way the card was tested once more.
                Assert.Equal(tested + 1, Stats(right._cardIndex).tested);
            }
        }

        [Fact]
        public void QuestionSkillsActAtTheirCost()
        {
            using (GameRun run = Start(1))
            {
                // The skills take slots 0 to 3 in this order: Fifty-Fifty, Show Answer, Freeze
                // Timer, Full Time.
                Give(run, "UpgradeAddQSFiftyFiftySkill", "UpgradeAddQSShowAnswerSkill", "UpgradeAddFreezeTimerSkill", "UpgradeAddFullTimeSkill");
                Engage(run, Some(run, "Maki"));
                // 1 genius point of 5 is less than either cost shown, so both buttons are grey.
                Hero.Geniuspoints.SetValue(1, 5);
                string quiz = run.Screen();
                Assert.Contains("button QuizSkillsSkill0 icon \"Fifty-Fifty\" 2 GP (grey)", quiz);
                Assert.Contains("button QuizSkillsSkill3 icon \"Full Time\" 3 GP (grey)", quiz);

                // Too few genius points: refused.
                run.Run("click QuizSkillsSkill0", "wait 0.1");
                // All four answers are still shown, and the point is kept.
                Assert.Equal(4, Array.FindAll(Quiz._answerButtons, b => b.gameObject.activeSelf).Length);
                Assert.Equal(1, Hero.Geniuspoints.Current);

                // With 5 points the grey mark is gone, and Fifty-Fifty hides two answers for 2
                // points, which leaves 3.
                Hero.Geniuspoints.Add(4);
                Assert.Contains("button QuizSkillsSkill0 icon \"Fifty-Fifty\" 2 GP\n", run.Screen());
                run.Run("click QuizSkillsSkill0", "wait 0.1");
                Assert.Equal(2, Array.FindAll(Quiz._answerButtons, b => b.gameObject.activeSelf).Length);
                Assert.True(Right().gameObject.activeSelf);
                Assert.Equal(3, Hero.Geniuspoints.Current);

                // Two seconds drain the timer bar; Full Time raises it above that level for 3
                // points, taking them from 3 to 0.
                run.Run("wait 2");
                float drained = Quiz._playerTimeBar.Progress;
                run.Run("click QuizSkillsSkill3", "wait 0.1");
                Assert.True(Quiz._playerTimeBar.Progress > drained);
                Assert.Equal(0, Hero.Geniuspoints.Current);

                // Show Answer marks the right button green and takes all 5 points.
                Hero.Geniuspoints.SetValue(5, 5);
                run.Run("click QuizSkillsSkill1", "wait 0.1");
                Assert.Contains("button " + Right().name + " \"" + Right().GetUILabel.text + "\" (green)", run.Screen());
                Assert.Equal(0, Hero.Geniuspoints.Current);

                // Freeze Timer takes all 4 points, and the bar stays exactly where it was over two
                // seconds.
                Hero.Geniuspoints.SetValue(4, 5);
                run.Run("click QuizSkillsSkill2", "wait 0.1");
                float frozen = Quiz._playerTimeBar.Progress;
                run.Run("wait 2");
                Assert.Equal(frozen, Quiz._playerTimeBar.Progress);
                Assert.Equal(0, Hero.Geniuspoints.Current);
            }
        }

        [Fact]
        public void HeldButtonsShowTheirInfoUntilReleased()
        {
            using (GameRun run = Start())
            {
                Give(run, "UpgradeAddDSFirebolt");
                // Give raised the genius maximum to 5, so after 4 are added the bar reads 4/5.
                Hero.Geniuspoints.Add(4);
                // Each bar or button shows its info while it is held; releasing one and pressing
                // the next swaps the panels.
                run.Run("press _playerStatsInfoButton", "wait 1");
                Assert.Contains("_damageNormal: +" + Hero.Damage._normal + "\n  _damageCritical: +" + Hero.Damage._critical, run.Screen());
                run.Run("release _playerStatsInfoButton", "press _hitPointsBar", "wait 1");
                Assert.DoesNotContain("_damageNormal", run.Screen());
                Assert.Contains("_hitpointInfoLabel: 5/5", run.Screen());
                run.Run("release _hitPointsBar", "press _geniusPointsBar", "wait 1");
                Assert.DoesNotContain("_hitpointInfoLabel", run.Screen());
                Assert.Contains("_geniuspointInfoLabel: 4/5", run.Screen());
                run.Run("release _geniusPointsBar", "press DungeonSkillsSkill0", "wait 1");
                Assert.DoesNotContain("_geniuspointInfoLabel", run.Screen());
                Assert.Contains("_skillInfoHeader: Firebolt", run.Screen());
                // Let go after the info showed, the button is no cast.
                run.Run("release DungeonSkillsSkill0", "wait 1");
                Assert.DoesNotContain("_skillInfoHeader", run.Screen());
                Assert.Equal(4, Hero.Geniuspoints.Current);
                // An empty slot is disabled and takes no press; the next tap casts.
                Assert.Contains("error: nothing to press named DungeonSkillsSkill1 on screen", run.Run("press DungeonSkillsSkill1", "wait 1"));
                run.Run("click DungeonSkillsSkill0", "wait 3");
                // A plain click casts Firebolt, which spends some of the 4 points.
                Assert.True(Hero.Geniuspoints.Current < 4);
            }
        }

        [Fact]
        public void AStepBarsBordersFollowThePointsAndAnEmptyMaximumShowsNoSteps()
        {
            // Built without a running game: the bar gets only three step sprites and two border
            // sprites.
            Gui.Bar.GuiStepProgressBar bar = new GameObject("Bar").AddComponent<Gui.Bar.GuiStepProgressBar>();
            bar._sprites = Array.ConvertAll(new int[3], i => new GameObject("Step").AddComponent<UISprite>());
            bar._leftBorderSprite = new GameObject("Left").AddComponent<UISprite>();
            bar._rightBorderSprite = new GameObject("Right").AddComponent<UISprite>();
            bar.Reset(new ValueClampMax(3, 3));
            // Going from 3 of 3 to 0 of 3 leaves both borders on the same border sprite.
            bar.Reset(new ValueClampMax(0, 3));
            Assert.Equal("GeniusBarBorder", bar._leftBorderSprite.spriteName);
            Assert.Equal("GeniusBarBorder", bar._rightBorderSprite.spriteName);
            bar.Reset(new ValueClampMax(0, 0));
            Assert.DoesNotContain(bar._sprites, s => s.gameObject.activeSelf);
        }

        [Fact]
        public void MonstersQuizSkillsErodeAndSwapTheAnswers()
        {
            using (GameRun run = Start(1))
            {
                // A card in the pool first, from a Maki.
                Engage(run, Some(run, "Maki"));
                run.Run("click " + Right().name, "wait 3");

                // The Beetle erodes the answers as the time runs out.
                Engage(run, Some(run, "Beetle"));
                // After 4 seconds at least one answer label carries the [x mark of erosion.
                run.Run("wait 4");
                Assert.True(Array.Exists(Quiz._answerButtons, b => b.GetUILabel.text.Contains("[x")), run.Screen());
                run.Run("click " + Right().name, "wait 3");

                // The Snail (floor 2 on) swaps the answers' places.
                Engage(run, Some(run, "Snail"));
                // Positions are taken before the wait and compared button by button; Vector3 !=
                // uses the approximate equality.
                Vector3[] places = Array.ConvertAll(Quiz._answerButtons, b => b.transform.localPosition);
                run.Run("wait 1");
                Assert.Contains(Quiz._answerButtons, b => b.transform.localPosition != places[Array.IndexOf(Quiz._answerButtons, b)]);
            }
        }

        [Fact]
        public void DungeonSkillsActAtTheirCostAndTheTurnGoesOn()
        {
            using (GameRun run = Start())
            {
                DungeonFloor floor = run.Game.GetDungeonFloor;
                // Somewhere with floor on all four sides.
                Predicate<int2> open = p => Array.TrueForAll(new[] { 0, 1, 2, 3 }, i => floor.IsFloorPathAt(p + int2.Directions[i]) && !floor.HasItemsAtPosition(p + int2.Directions[i]));
                // Walks until the hero, while exploring, stands on such a cell.
                PlayTowards(run, open, () => run.State == run.Game._gameStates.Explore && open(floor.GetLocalPlayer._position));
                string[] skills = { "UpgradeAddDSWait", "UpgradeAddDSFreeze", "UpgradeAddDSHeal", "UpgradeAddDSColumnOfFire", "UpgradeAddDSRowOfFire", "UpgradeAddDSRingOfFire", "UpgradeAddDSPushAway", "UpgradeAddDSFireRain", "UpgradeAddDSFirebolt" };
                foreach (string name in skills)
                {
                    // One skill at a time: the list is cleared so that the new skill sits in slot
                    // 0.
                    Hero._dungeonSkills.Clear();
                    Give(run, name);
                    Model.RPG.Characters.Skills.DungeonSkill skill = (Model.RPG.Characters.Skills.DungeonSkill)Hero._dungeonSkills[0];
                    // The slot's label shows the localized skill type and its genius point cost.
                    Assert.Contains("button DungeonSkillsSkill0 icon \"" + Localization.Get(skill.AssetName + ".type") + "\" " + skill.GetGPCost + " GP", run.Screen());
                    List<DungeonCharacter> near = PlaceNextToHero(run);
                    bool acted = false;
                    // Fire rain falls at random: a few casts.
                    for (int cast = 0; cast < 8 && !acted; cast++)
                    {
                        foreach (DungeonCharacter beast in near)
                        {
                            // Every cast starts from the same point: monsters at full hitpoints,
                            // the hero at 2, and genius points at 5 of 5.
                            beast._character.Hitpoints.SetValue(beast._character.Hitpoints.Max, beast._character.Hitpoints.Max);
                        }
                        Hero.Hitpoints.SetValue(2, Hero.Hitpoints.Max);
                        Hero.Geniuspoints.SetValue(5, 5);
                        int2[] places = near.ConvertAll(b => b._position).ToArray();
                        int[] ages = near.ConvertAll(b => b._age).ToArray();
                        run.Run("click DungeonSkillsSkill0", "wait 3");
                        // After each cast the cost has been paid out of 5 and the game is back to
                        // exploring.
                        Assert.Equal(5 - skill.GetGPCost, Hero.Geniuspoints.Current);
                        Assert.Same(run.Game._gameStates.Explore, run.State);
                        switch (name)
                        {
                            case "UpgradeAddDSWait":
                                // The monsters take their turn.
                                acted = near.TrueForAll(b => b._age == ages[near.IndexOf(b)] + 1);
                                break;
                            case "UpgradeAddDSFreeze":
                                acted = near.Exists(b => b._character.HasStunningEffect());
                                break;
                            case "UpgradeAddDSHeal":
                                // Heal from 2 hitpoints must give 3.
                                acted = Hero.Hitpoints.Current == 3;
                                break;
                            case "UpgradeAddDSPushAway":
                                // Push Away counts when a monster ends farther from the hero than
                                // its cell before the cast, compared by squared length.
                                acted = near.Exists(b => (b._position - floor.GetLocalPlayer._position).SquareLength > (places[near.IndexOf(b)] - floor.GetLocalPlayer._position).SquareLength);
                                break;
                            default:
                                // The fire skills count when any placed monster lost hitpoints.
                                acted = near.Exists(b => b._character.Hitpoints.Current < b._character.Hitpoints.Max);
                                break;
                        }
                    }
                    // The map goes into the failure message.
                    Assert.True(acted, name + "\n" + run.Run("map"));
                }
                // The turn goes on: the hero walks.
                int2 from = floor.GetLocalPlayer._position;
                // The goal is any reachable cell other than the current one with no character on
                // it.
                run.Run("swipe " + Path(floor, p => p != from && !floor.HasCharacterAtPosition(p)));
                Assert.NotEqual(from, floor.GetLocalPlayer._position);
            }
        }

        [Fact]
        public void AChestOffersUpToThreeUpgradesAndTheChoiceTakesEffect()
        {
            using (GameRun run = Start())
            {
                DungeonFloor floor = run.Game.GetDungeonFloor;
                // Where the floor has a monster chest, only that chest is the goal; otherwise any
                // cell with items will do.
                bool monsterChest = floor.GetItems.Exists(i => i._item.Type == Model.RPG.Items.Item.ItemType.MonsterChest);
                PlayTowards(run, p => floor.HasItemsAtPosition(p) && (!monsterChest || floor.GetItemsAtPosition(p)[0]._item.Type == Model.RPG.Items.Item.ItemType.MonsterChest),
                    () => run.State == run.Game._gameStates.Upgrade && run.Screen().Contains("button Upgrade0"));
                string screen = run.Screen();
                // Upgrade0 carries a label, and there is no fourth choice.
                Assert.Matches("button Upgrade0 \"[^\"]+\"", screen);
                Assert.DoesNotContain("Upgrade3", screen);
                // Snapshot joins the hero's points, damage and skills, so an applied upgrade
                // changes it.
                string before = Snapshot();
                run.Run("click Upgrade0");
                // Frame by frame, so that the monsters let out of the chest do not act first.
                for (int frame = 0; frame < 300 && run.State == run.Game._gameStates.Upgrade; frame++)
                {
                    run.Run("wait 0.01");
                }
                Assert.Same(run.Game._gameStates.Explore, run.State);
                Assert.True(before != Snapshot(), screen);
            }
        }

        [Fact]
        public void CardMediaShowTheImageSizeAndPlayTheSound()
        {
            using (GameRun run = Start())
            {
                List<string> seen = Engage(run, Some(run, "Maki"));
                // The first new card is the cat: an image and a sound on its back.
                Model.Quiz.QuizCard cat = MasterManager.Quiz.CurrentPackage.Cards[0];
                Assert.Equal("cat", cat.Front.Text);
                byte[] png = File.ReadAllBytes(System.IO.Path.Combine(AppContext.BaseDirectory, "data", "cards", "media", "cat.png"));
                // A PNG's IHDR stores width and height as big-endian 32-bit values at bytes 16 and
                // 20; only their low two bytes are read, which is enough below 65536 pixels. For
                // example, bytes 0x01 0x2C there give 300.
                string size = "image " + (png[18] << 8 | png[19]) + "x" + (png[22] << 8 | png[23]);
                // The new-card screen shows the back text die Katze with that image size.
                Assert.Contains(seen, s => s.StartsWith("[QuestionsAdded]") && s.Contains("\"die Katze\"\n  _texture: " + size));
                Assert.Contains(size, run.Screen());
                string log = run.Log;
                // The card's sound has already played by the time the quiz shows, as the last log
                // line.
                Assert.EndsWith("audio " + cat.Back.Audio.name + "\n", log);
                // Clicks the question when it carries audio and the right answer otherwise; either
                // way exactly one more audio line follows.
                run.Run("click " + (Quiz._questionButton._media.HasAudio ? "Question" : Right().name));
                Assert.Equal("audio " + cat.Back.Audio.name + "\n", run.Log.Substring(log.Length));
            }
        }

        /// <summary>New Game with the tutorial off, the package "animals", the difficulty raised harder times from easy, Play.</summary>
        private static GameRun Start(int harder = 0)
        {
            GameRun run = new GameRun();
            // Picks Languages, then German, then the animals package, with waits for each list to
            // open; Play does the rest of the new game at the given difficulty.
            PackageTests.Play(run, new[] { "click [TPC:Languages", "wait 1", "click [TPC:German", "wait 1", "click [DGP:animals", "wait 2" }, harder);
            return run;
        }

        internal static Player Hero
        {
            // The local player of the current floor, cast to Player; any other character type
            // throws here.
            get { return (Player)DungeonFloor.GetInstance.GetLocalPlayer._character; }
        }

        private static GuiOneOfFourQuiz Quiz
        {
            // The first quiz found in the scene; if there is none, the index throws.
            get { return UnityEngine.Object.FindObjectsOfType<GuiOneOfFourQuiz>()[0]; }
        }

        /// <summary>The nearest monster of that name; one is let into a room where the floor has none.</summary>
        private static DungeonCharacter Some(GameRun run, string name)
        {
            DungeonFloor floor = run.Game.GetDungeonFloor;
            DungeonCharacter nearest = null;
            foreach (DungeonCharacter beast in floor.GetBeasts)
            {
                // Keeps the beast closest to the hero by squared distance; on a tie the earlier
                // beast stays.
                if (beast._character.Name == name && (nearest == null || (beast._position - floor.GetLocalPlayer._position).SquareLength < (nearest._position - floor.GetLocalPlayer._position).SquareLength))
                {
                    nearest = beast;
                }
            }
            if (nearest == null)
            {
                nearest = floor.CreateCharacterInRandomRoom(CharacterWorld.Beast(name));
                run.Run("wait 0.5");
            }
            return nearest;
        }

        /// <summary>Plays toward the monster until its quiz shows the answers; returns the first-encounter and new-card screens passed.</summary>
        private static List<string> Engage(GameRun run, DungeonCharacter target)
        {
            DungeonFloor floor = run.Game.GetDungeonFloor;
            // Done only when the quiz is on, against this very monster, with its answers shown; a
            // fight with another monster on the way is won and the walk goes on.
            return PlayTowards(run, p => floor.GetCharacterAtPosition(p) == target,
                () => run.State == run.Game._gameStates.Quiz && run.Game._gameStates.Combat.FightingEnemy.GetDungeonCharacter == target && run.Screen().Contains("button Answer0"));
        }

        /// <summary>
        /// Swipes along a shortest path to a cell that isGoal accepts until done: passes first
        /// encounters and new cards, and wins the fights on the way. Returns the screens passed.
        /// </summary>
        private static List<string> PlayTowards(GameRun run, Predicate<int2> isGoal, Func<bool> done)
        {
            GameState.GameStates states = run.Game._gameStates;
            List<string> seen = new List<string>();
            // At most 200 actions, one per pass, each chosen by the current game state; states not
            // handled here just wait a quarter second.
            for (int step = 0; step < 200 && !done(); step++)
            {
                string screen = run.Screen();
                if (run.State == states.Explore)
                {
                    // The path is worked out again at every step because monsters and the hero
                    // move; null means there is no way, and the assert fails.
                    string direction = Path(run.Game.GetDungeonFloor, isGoal);
                    Assert.NotNull(direction);
                    run.Run("swipe " + direction);
                }
                else if (run.State == states.FirstEncounter && screen.Contains("button OnOkButtonPressed"))
                {
                    // Only the part from the screen's marker onward is kept.
                    seen.Add(screen.Substring(screen.IndexOf("[FirstEncounter]")));
                    run.Run("click OnOkButtonPressed", "wait 0.5");
                }
                else if (run.State == states.QuestionsAdded)
                {
                    seen.Add(screen.Substring(screen.IndexOf("[QuestionsAdded]")));
                    run.Run("click OnBackPressedPopState");
                }
                else if (run.State == states.Quiz && screen.Contains("button Answer0"))
                {
                    // Quizzes met on the way are answered correctly, so their fights are won.
                    run.Run("click " + Right().name, "wait 3");
                }
                else
                {
                    run.Run("wait 0.25");
                }
            }
            // On timeout the screen and the map go into the failure message.
            Assert.True(done(), run.Screen() + run.Run("map"));
            return seen;
        }

        /// <summary>The first swipe of a shortest walk to a cell that isGoal accepts, around walls and chests.</summary>
        private static string Path(DungeonFloor floor, Predicate<int2> isGoal)
        {
            // Monsters on the way are fought; chests are gone round.
            return ExploreTests.FirstSwipe(floor, p => floor.IsFloorPathAt(p) && isGoal(p), p => floor.IsFloorPathAt(p) && !floor.HasItemsAtPosition(p));
        }

        /// <summary>The answer button whose card is the question's.</summary>
        internal static GuiQuizButton Right()
        {
            GuiOneOfFourQuiz quiz = Quiz;
            // Matched by text: an active button whose card, flipped, has the question's text;
            // gives null when none matches.
            return Array.Find(quiz._answerButtons, b => b.gameObject.activeSelf && MasterManager.Quiz.GetCard(b._cardIndex).FlippedFront.Text == quiz._questionButton._media.Text);
        }

        /// <summary>A shown answer button whose text is not the right one's.</summary>
        private static GuiQuizButton Wrong()
        {
            GuiQuizButton right = Right();
            // Compared by label text, so a second button that reads the same as the right one is
            // never taken as wrong.
            return Array.Find(Quiz._answerButtons, b => b.gameObject.activeSelf && b.GetUILabel.text != right.GetUILabel.text);
        }

        private static QuizcardStats Stats(Model.Quiz.QuizcardId card)
        {
            // Matches the card by its QuizcardId among all stats of the current quiz pool.
            return MasterManager.Quiz.GetQuizcardStatsList().Find(s => s.cardIndex == card);
        }

        /// <summary>The hero gets these upgrades as a chest would give them.</summary>
        internal static void Give(GameRun run, params string[] upgrades)
        {
            // Sets the genius maximum to 5 and keeps the current value; the skill panels are then
            // rebuilt so the new skills get buttons.
            Hero.Geniuspoints.SetValue(Hero.Geniuspoints.Current, 5);
            foreach (string upgrade in upgrades)
            {
                MasterManager.Upgrades.GetUpgradeByName(upgrade).Apply(Hero);
            }
            run.Game._skillPanelControl.ResetSkillPanels();
            run.Run("wait 0.1");
        }

        /// <summary>Moves up to two monsters onto free cells next to the hero, one beside and one above or below.</summary>
        private static List<DungeonCharacter> PlaceNextToHero(GameRun run)
        {
            DungeonFloor floor = run.Game.GetDungeonFloor;
            // With fewer than two monsters one Beetle is spawned, so a floor that had none still
            // ends with only one.
            if (floor.GetBeasts.Count < 2)
            {
                floor.CreateCharacterInRandomRoom(CharacterWorld.Beast("Beetle"));
            }
            List<DungeonCharacter> beasts = new List<DungeonCharacter>(floor.GetBeasts);
            List<DungeonCharacter> placed = new List<DungeonCharacter>();
            int2 hero = floor.GetLocalPlayer._position;
            // Two pairs of neighbour cells taken from int2.Directions; each pair gets at most one
            // monster.
            foreach (int2[] side in new[] { new[] { int2.Directions[1], int2.Directions[3] }, new[] { int2.Directions[0], int2.Directions[2] } })
            {
                // A monster already standing on either cell of the pair is used as it is.
                DungeonCharacter there = Array.ConvertAll(side, d => floor.GetCharacterAtPosition(hero + d)).FirstOrDefault(b => b != null && beasts.Contains(b));
                if (there != null)
                {
                    placed.Add(there);
                    continue;
                }
                foreach (int2 direction in side)
                {
                    int2 cell = hero + direction;
                    // The first monster not yet used and not already next to the hero; the same
                    // one is tried for both cells of the pair.
                    DungeonCharacter beast = beasts.Find(b => !placed.Contains(b) && !b.IsOnNeighbourFieldTo(floor.GetLocalPlayer));
                    if (beast != null && ExploreTests.Free(floor, cell))
                    {
                        floor.MoveCharacterToPosition(beast, cell);
                        placed.Add(beast);
                        break;
                    }
                }
            }
            // Visibility is updated so that the moved monsters show, then half a second passes.
            run.Game.GetFloorAdapter.UpdateVisibility();
            run.Run("wait 0.5");
            Assert.NotEmpty(placed);
            return placed;
        }

        private static string Snapshot()
        {
            Player hero = Hero;
            // Any upgrade must change one of these: hitpoints, genius points, damage, the dungeon
            // skills with their upgrade counts, or the question skills.
            return hero.Hitpoints.Current + "/" + hero.Hitpoints.Max + " " + hero.Geniuspoints.Current + "/" + hero.Geniuspoints.Max + " " + hero.Damage._normal + "/" + hero.Damage._critical
                + " " + string.Join(",", hero._dungeonSkills.ConvertAll(s => s.AssetName + ((Model.RPG.Characters.Skills.DungeonSkill)s).GetUpgradeCount)) + " " + string.Join(",", hero._questionSkills.ConvertAll(s => s.AssetName));
        }
    }
}
