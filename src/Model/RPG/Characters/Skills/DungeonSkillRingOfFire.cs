/*
 * Damages every character within a square around the caster in one cast. Apply charges
 * Geniuspoints and walks each tile of the square. It damages any character there other than the
 * caster and records it through SetEnemyDead. It then plays a sound and sizes the pooled ring
 * effect to the range, and shakes the camera only if something was hit. Upgrades raise damage, not
 * range.
 */
using Model.Dungeon;
using Model.RPG.Characters;
using View.VisualEffects;
using UnityEngine;
using Adapter;
using MathExtension;


namespace Model.RPG.Characters.Skills
{
    // this is a dungeon spell
    public class DungeonSkillRingOfFire : DungeonSkill, ISkillInt1, ISkillInt2
    {
        /// <summary>
        /// Hitpoints taken from each character in range; exposed as Int1.
        /// </summary>
        private int _damage;
        /// <summary>
        /// Half-width of the square in tiles; exposed as Int2 and GetDistance.
        /// </summary>
        private int _distance;

        public DungeonSkillRingOfFire()
        {
            _damage = 1;
            _distance = 1;
        }

        public DungeonSkillRingOfFire(int gpCost, int damage, int distance)
        {
            _gpCost = gpCost;
            _damage = damage;
            _distance = distance;
        }

        #region ISkill implementation
        public override string AssetName
        {
            get
            {
                return "DSRingOfFire";
            }
        }

        public override int GetDistance
        {
            get
            {
                return _distance;
            }
        }
        #endregion
        #region ISkillInt1 implementation

        public int GetInt1
        {
            get
            {
                return _damage;
            }
        }

        public int SetInt1
        {
            set
            {
                _damage = value;
            }
        }
        #endregion
        #region ISkillInt2 implementation
        public int GetInt2
        {
            get
            {
                return _distance;
            }
        }

        public int SetInt2
        {
            set
            {
                _distance = value;
            }
        }

        #endregion

        /// <summary>
        /// Returns Failed when the player cannot pay, MissedMonster when no tile held a character,
        /// and HitMonster otherwise.
        /// </summary>
        public override ApplyResult Apply( DungeonCharacter agentDC, DungeonCharacter victimDC )
        {
            // we should pay before we apply
            if (_gpCost > 0)
            {
                // A nonzero cost requires the caster to be a Player, since the cast throws
                // otherwise.
                var player = (Player)agentDC._character;
                if (player.Geniuspoints.Current < _gpCost)
                {
                    return ApplyResult.Failed;
                }
                player.Geniuspoints.Add(-_gpCost);
            }

            var fromPosition = agentDC._position;

            // The square spans 2 * distance + 1 tiles per side: distance 1 covers x-1..x+1 and
            // y-1..y+1, nine tiles, which is eight after skipping the caster.
            var mapMinX = fromPosition.x - _distance;
            var mapMaxX = fromPosition.x + _distance;
            var mapMinY = fromPosition.y - _distance;
            var mapMaxY = fromPosition.y + _distance;

            int numFireHits = 0;

            for (int x = mapMinX ; x <= mapMaxX ; x ++)
            {
                for (int y = mapMinY ; y <= mapMaxY; y++)
                {
                    var curPos = new int2(x,y);
                    if (curPos == agentDC._position)
                    {
                        continue;
                    }
                    // get Character at position
                    var characterDC = Core.Game.Instance.GetDungeonFloor.GetCharacterAtPosition(curPos);
                    // Any character other than the caster is hit, monsters and players alike; no
                    // monster-versus-monster check is made here.
                    if (characterDC != null && characterDC != agentDC)
                    {
                	    characterDC._character.Hitpoints.Add(-_damage);
                        // memorize aggro
                        agentDC._character.SetEnemyDead(characterDC._character);
                        numFireHits ++;
                    }
                }
            }

            // play blesung audio asset
            MasterAudio.PlaySound("DungeonSkillFireColumn");

            // set rangeindicator
	        var gameObject = Core.Game.Instance._visualEffectPool.GetGraphicAssetByID(AssetName);
	        // The pooled effect gets its range before the hit check, so the ring is sized even on
	        // a miss.
	        var ringOFireEffect = gameObject.GetComponent< RingOfFireEffect >();
	        ringOFireEffect._distance = _distance;

            // return hit or missed
            if (numFireHits == 0)
            {
                return ApplyResult.MissedMonster;
            }

            // do the camera effect
            Core.Game.Instance._gameCamera.ShakeCamera();
            // we did hit a monster
            return ApplyResult.HitMonster;
        }

        public override void Upgrade()
        {
            // Each upgrade adds one damage; the range stays as constructed.
            _damage += 1;
            IncGPCostEveryThree();
        }

        public override string InfoString()
        {
            return "-" + _damage + " " + InfoFormat(_damage);
        }

        public override string UpgradeInfoString(bool upgrade)
        {
            var referenceSkill = this;

            // if we need the actual upgrade, change the clone
            if (upgrade)
            {
                // The copy carries cost, damage, range and upgrade count, so upgrading it shows
                // the next level without touching this skill.
                referenceSkill = new DungeonSkillRingOfFire(_gpCost, _damage, _distance);
                referenceSkill._upgradeCount = _upgradeCount;
                referenceSkill.Upgrade();
            }
    	    return UpgradeInfoStringFormatter(upgrade, this, referenceSkill);
        }
    }
}
