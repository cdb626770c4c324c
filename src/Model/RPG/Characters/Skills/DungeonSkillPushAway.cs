/*
 * Pushes every visible solid beast on the dungeon floor one tile away from the caster in each
 * pass, and repeats the pass as many times as the push range. Apply charges Geniuspoints first and
 * measures each beast's offset from the caster once. It then sorts the beasts farthest first and
 * calls PushBeastAway on each one. PushBeastAway moves a beast onto a free floor tile, or, for a
 * diagonal direction, tries its two straight components. Upgrades raise the range up to a cap of
 * three, and UpgradeInfoString compares this skill with an upgraded copy.
 */
using Model.Dungeon;
using System.Collections.Generic;
using MathExtension;

namespace Model.RPG.Characters.Skills
{
    public class DungeonSkillPushAway : DungeonSkill, ISkillInt1
    {
        /// <summary>
        /// Number of passes Apply makes; each pass tries to move every visible beast one tile, so 2
        /// means up to two tiles per beast.
        /// </summary>
        private int _canPushHowFar;

        public DungeonSkillPushAway()
        {
            _canPushHowFar = 1;
        }

        public DungeonSkillPushAway(int gpCost, int canPushHowFar)
        {
            _gpCost = gpCost;
            _canPushHowFar = canPushHowFar;
        }

        #region ISkill implementation
        public override string AssetName
        {
            get
            {
                return "DSPushAway";
            }
        }
        #endregion
        #region ISkillInt1 implementation

        public int GetInt1
        {
            get
            {
                return _canPushHowFar;
            }
        }

        public int SetInt1
        {
            set
            {
                _canPushHowFar = value;
            }
        }
        #endregion

        /// <summary>
        /// Returns Success when at least one beast moved and Failed otherwise; the second character
        /// argument is not read.
        /// </summary>
        public override ApplyResult Apply( DungeonCharacter agentDC, DungeonCharacter unusedDC )
        {
            // we should pay before we apply
            if (_gpCost > 0)
            {
                // A nonzero cost assumes the caster is a Player, since the cast throws for any
                // other character; the points are deducted before pushing and stay spent even when
                // nothing moves.
                var player = (Player)agentDC._character;
                if (player.Geniuspoints.Current < _gpCost)
                {
                    return ApplyResult.Failed;
                }
                player.Geniuspoints.Add(-_gpCost);
            }

            var dungeonFloorView = Adapter.MasterAdapter.FloorAdapter._dungeonFloorView;
            var floor = Core.Game.Instance.GetDungeonFloor;
            var beasts = floor.GetBeasts;
            var beastDistances = new List<DungeonCharacterDistance>( beasts.Count );

            var origin = agentDC._position;
            for (var i = 0; i < beasts.Count; i++)
            {
                var beast = beasts[i];
                // Non-solid beasts never enter the list, so they are never pushed.
                if (!beast._character.IsSolid)
                {
                    continue;
                }
                // The offset is fixed here from the caster's starting position, so every later
                // pass pushes along the same direction even after the beast has moved.
                var delta = beast._position - origin;
                var distance = delta.SquareLength;
                beastDistances.Add( new DungeonCharacterDistance(distance, delta, beast) );
            }
            // Sorts by descending squared distance, so a beast at 9 comes before one at 4; the
            // farthest beasts move first, which can clear tiles for nearer beasts pushed after
            // them.
            beastDistances.Sort((cda,cdb) => (cdb.distance - cda.distance));

            var result = ApplyResult.Failed;

            // don't mind if a beast may be pushed twice.
            // they will be at least pushed as far as specified
            for (var i = 0; i < _canPushHowFar; i++)
            {
                for (int j = 0; j < beastDistances.Count; j++)
                {
                    var beast = beastDistances[j].character;
                    // Visibility is checked at the beast's current position on every pass, so a
                    // beast pushed out of view stops being pushed.
                    if (dungeonFloorView._visibilityColorMap.IsVisibleAt(beast._position))
                    {
                	    var direction = beastDistances[j].delta.NearestDirection();
                        if (PushBeastAway( floor, beast, direction ))
                        {
                    	    result = ApplyResult.Success;
                        }
                    }
                }
            }

            if (result == ApplyResult.Success)
            {
                MasterAudio.PlaySound("DungeonSkillPush");
            }

            return result;
        }

        /// <summary>
        /// Returns true when the beast was moved; the direct attempt needs the destination to be
        /// floor path with no character and no items on it.
        /// </summary>
        private bool PushBeastAway( DungeonFloor floor, DungeonCharacter beast, int2 direction )
        {
            var destination = beast._position + direction;
            // check if we can simply push the beast
            if (floor.IsFloorPathAt(destination) && !floor.HasCharacterAtPosition(destination) && !floor.HasItemsAtPosition(destination))
            {
                floor.MoveCharacterToPositionWithoutTurn(beast, destination);
                return true;
            }

            // at this point the beast could not be pushed away the way we wanted
            // let's try to find another way...

            if (direction.x != 0 && direction.y != 0)
            {
                // direction is diagonal, prefer pushing left or right
                var oldDirection = direction;
                // For a diagonal such as (1,-1) this first tries (0,-1), then (1,0); each retry
                // has a zero component, so the recursion stops after one more level.
                direction.x = 0;
                if (PushBeastAway(floor,beast,direction))
                {
                    return true;
                }
                direction = oldDirection;
                direction.y = 0;
                return PushBeastAway(floor,beast,direction);
            }
            // don't try more than once
            return false;
        }

        public override bool CanUpgrade( Player player )
        {
    	    // Caps the range at three, on top of whatever the base class requires.
    	    return base.CanUpgrade( player ) && (_canPushHowFar < 3);
	    }

        public override void Upgrade()
        {
            IncGPCostEveryTwo();
            _canPushHowFar ++;
        }

        public override string InfoString()
        {
    	    return _canPushHowFar + " " + InfoFormat(_canPushHowFar);
        }

        public override string UpgradeInfoString(bool upgrade)
        {
            var referenceSkill = this;

            // if we need the actual upgrade, change the clone
            if (upgrade)
            {
                // The copy starts from the same cost, range and upgrade count, so upgrading it
                // shows the next level without changing this skill.
                referenceSkill = new DungeonSkillPushAway(_gpCost, _canPushHowFar);
                referenceSkill._upgradeCount = _upgradeCount;
                referenceSkill.Upgrade();
            }
    	    return UpgradeInfoStringFormatter(upgrade, this, referenceSkill);
        }

        /// <summary>
        /// Pairs a beast with its offset from the caster and that offset's squared length; the
        /// length drives the sort and the offset gives the push direction.
        /// </summary>
        private class DungeonCharacterDistance
        {
            public int distance;
            public int2 delta;
            public DungeonCharacter character;

            public DungeonCharacterDistance(int distance, int2 delta, DungeonCharacter character)
            {
                this.distance = distance;
                this.delta = delta;
                this.character = character;
            }
        }
    }
}
