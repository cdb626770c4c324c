/*
 * Checks monster turn rules on a game started by GameRun, with templates taken from the shared
 * MasterPool. CharacterWorld supplies the pieces: Start brings the game to its menu, Hero and
 * Beast fetch the first matching template, Room builds a small walled floor and makes it the floor
 * adapter's current one, and Place puts a Character on a cell with empty turn and move listeners.
 * Each test wraps its work in using, so the run is disposed afterward.
 */
using System.Collections.Generic;
using MathExtension;
using Model.Dungeon;
using Model.Dungeon.AI;
using Model.RPG.Characters;
using Model.RPG.Characters.AttackAbilities;
using Model.RPG.Characters.Effects;
using Tools.LevelGenerator;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The game as the host starts it (templates, difficulty settings, floor adapter), with only
    /// what each rule needs set on its own objects.
    /// </summary>
    internal static class CharacterWorld
    {
        /// <summary>The game at its menu.</summary>
        public static GameRun Start()
        {
            var run = new GameRun();
            // Advances the game by 3 seconds so that it stands at its menu.
            run.Run("wait 3");
            return run;
        }

        public static CharacterTemplate Hero()
        {
            return MasterPool.CharacterTemplatePool.GetPlayerList[0];
        }

        public static CharacterTemplate Beast(string type)
        {
            // Takes the first template of that type; a type with no templates fails here on the
            // index.
            return MasterPool.CharacterTemplatePool.GetBestiaryByType(type)[0];
        }

        /// <summary>
        /// A walled 7x7 floor put on the game's floor adapter. Its events get empty listeners, not
        /// the adapter's, which would build views that exist only once a floor is generated.
        /// </summary>
        public static DungeonFloor Room()
        {
            var floor = new DungeonFloor();
            floor._map = new Map(7, 7, 1);
            floor._map.Clear(Map.Tile.DirtFloor);
            // Filling with dirt and then walling the edge leaves cells 1 to 5 on each axis as
            // floor, a 5x5 area inside the 7x7 map.
            floor._map.SetBorder(Map.Tile.StoneWall);
            floor.HandleDungeonCharacterCreated += c => { };
            floor.HandleDungeonPlayerCreated += c => { };
            floor.HandleDungeonCharacterMove += c => { };
            floor.HandleDungeonCharacterRemoved += c => { };
            // Each Room call replaces the adapter's floor, so only the latest room is the one the
            // game acts on.
            Core.Game.Instance.GetFloorAdapter._dungeonFloor = floor;
            return floor;
        }

        public static DungeonCharacter Place(Character character, int x, int y)
        {
            var dc = new DungeonCharacter(character, new int2(x, y));
            dc.HandleDungeonCharacterTurn += immediate => { };
            dc.HandleDungeonCharacterMove += () => { };
            dc._age = 1;
            return dc;
        }
    }

    public class MonsterTurnTests
    {
        [Fact]
        public void AFrozenMonsterWaitsUntilTheFreezeRunsOut()
        {
            using (CharacterWorld.Start())
            {
                var maki = CharacterWorld.Place(new Character(CharacterWorld.Beast("Maki")), 2, 2);
                // With a countdown of 2 the monster skips two rounds and acts on the third.
                maki._character._effects.AddSpecialEffectValue(CharacterEffectFreeze.Name, new CharacterEffectFreeze { _roundCountdown = 2 });

                Assert.False(maki.NextRound());
                Assert.False(maki.NextRound());
                Assert.True(maki.NextRound());
            }
        }

        [Fact]
        public void AHealthBarFillsUpAndNoMoreWithMoreHitPointsThanItWasBuiltFor()
        {
            using (CharacterWorld.Start())
            {
                var bar = new GameObject("HealthBar");
                bar.AddComponent<MeshRenderer>();
                var view = bar.AddComponent<View.Characters.HealthStatusView>();
                view.CreateHealthStatus(3);
                // There is no assert: a bar built for 3 points must take 5 without throwing.
                view.UpdateHealthStatus(5);
            }
        }

        [Fact]
        public void ASleepingMonsterWaitsUntilItIsHurt()
        {
            using (CharacterWorld.Start())
            {
                var snail = CharacterWorld.Place(new Character(CharacterWorld.Beast("Snail")), 2, 2);
                DungeonAIFactory.CreateAIBehaviour(snail);
                // The factory gives a Snail the sleeping AI; IsType fails for any other AI.
                var sleep = Assert.IsType<DungeonSleepAI>(snail.MovementAI);

                for (int i = 0; i < 3; ++i)
                    Assert.False(snail.NextRound());
                Assert.False(sleep.IsAwake);

                // Losing a single hitpoint is enough to wake it.
                snail._character.Hitpoints.Add(-1);
                Assert.False(snail.NextRound());   // wakes up, acts next round
                Assert.True(sleep.IsAwake);
                Assert.True(snail.NextRound());
            }
        }

        [Fact]
        public void AFastMonsterWaitsForItsStepBeforeItsNextAction()
        {
            using (CharacterWorld.Start())
            {
                CharacterTemplate template = CharacterWorld.Beast("Maki");
                template._attr._speed = 2;
                var maki = CharacterWorld.Place(new Character(template), 2, 2);
                // The speed is set on the template before the Character is built from it.
                maki.RestoreSpeedRound();

                Assert.True(maki.HasRoundsLeft());
                Assert.True(maki.HasNotFinishedRound());
                // Finishing a move closes the current round even though another round is left, and
                // asking again does not reopen it.
                maki.HandleDungeonCharacterMoveFinished();
                Assert.False(maki.HasNotFinishedRound());
                Assert.True(maki.HasRoundsLeft());
                Assert.False(maki.HasNotFinishedRound());
            }
        }

        [Fact]
        public void OnlyTheNewestFloorPlacesASummonAndARemovedObstacleIsGone()
        {
            using (CharacterWorld.Start())
            {
                CharacterWorld.Room();
                // The second room replaces the first on the adapter; the summoned Imp must land on
                // it, which gives 2 beasts with the Troll.
                var floor = CharacterWorld.Room();
                var troll = CharacterWorld.Place(new Character(CharacterWorld.Beast("Troll")), 3, 3);
                floor.AddCharacter(troll);
                var summon = new SummonAbility("Imp", 100);
                summon.Finish();
                summon.Apply(troll._character, null);
                Assert.Equal(2, floor.GetBeasts.Count);

                var wisp = CharacterWorld.Place(new Character(CharacterWorld.Beast("Wisp")), 1, 1);
                wisp.HandleDungeonCharacterRemoved += () => { };
                floor.AddObstacle(wisp);
                // The wisp was added as an obstacle, and removing it by its Character also empties
                // the obstacle list.
                floor.RemoveCharacter(wisp._character);
                Assert.Empty(floor.GetObstacles);
            }
        }

        [Fact]
        public void AMonsterThatSeesTheHeroStepsTowardHimAndAttacksWhenNextToHim()
        {
            using (CharacterWorld.Start())
            {
                var floor = CharacterWorld.Room();
                var hero = CharacterWorld.Place(new Player(CharacterWorld.Hero()), 1, 1);
                // Both stand on the same row, three cells apart: the Maki at x 4 walks to 3 and
                // then to 2, next to the hero at 1.
                var maki = CharacterWorld.Place(new Character(CharacterWorld.Beast("Grey Maki")), 4, 1);
                floor.AddPlayer(hero);
                floor.AddCharacter(maki);
                DungeonAIFactory.CreateAIBehaviour(maki);
                maki.MovementAI.SetAim(hero);
                maki.AttackAI.SetAim(hero);
                int attacks = 0;
                maki._character.HandleAttack += distance => attacks++;

                maki.AdvanceAI();
                Assert.Equal(new int2(3, 1), maki._position);
                maki.AdvanceAI();
                Assert.Equal(new int2(2, 1), maki._position);
                Assert.Equal(0, attacks);

                // Now that it is adjacent, the third advance keeps the Maki in place and raises
                // exactly one attack.
                maki.AdvanceAI();
                Assert.Equal(new int2(2, 1), maki._position);
                Assert.Equal(1, attacks);
            }
        }
    }
}
