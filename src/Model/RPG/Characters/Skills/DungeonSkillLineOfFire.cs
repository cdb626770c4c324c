using MathExtension;
using Model.Dungeon;
using Adapter;
using View.VisualEffects;

namespace Model.RPG.Characters.Skills
{
    /// <summary>
    /// Base for fire skills that strike every tile of one straight path line through the caster, in
    /// both directions along the given direction.
    /// </summary>
    public abstract class DungeonSkillLineOfFire : DungeonSkill, ISkillInt1
    {
        private int _damage;
        private int2.DirectionName _direction;
        
        protected DungeonSkillLineOfFire(int gpCost, int damage, int2.DirectionName direction)
        {
            _gpCost = gpCost;
            _damage = damage;
            _direction = direction;
        }

        public int GetDamage
        {
            get
            {
                return _damage;
            }
        }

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

        public override ApplyResult Apply( DungeonCharacter agentDC, DungeonCharacter victimDC )
        {
            // Only a positive cost is charged, so a zero-cost instance never casts the agent to
            // Player and can be used by non-player agents.
            if (_gpCost > 0)
            {
                var player = (Player)agentDC._character;
                // Fails before any state changes when points are short; nothing is deducted on
                // failure.
                if (player.Geniuspoints.Current < _gpCost)
                {
                    return ApplyResult.Failed;
                }
                player.Geniuspoints.Add(-_gpCost);
            }

            // first get character position
            var floor = Core.Game.Instance.GetDungeonFloor;
            var fireLineStart = agentDC._position;

            // move stepWise in the negative direction until reach the path limit
            var model_step = int2.GetDirection(_direction);
            // Walks backwards past the last path tile, then steps forward once so the start is the
            // first path tile of the line.
            while (floor.IsFloorPathAt(fireLineStart)) 
            {
            	fireLineStart -= model_step;	
            }
            fireLineStart += model_step;

            // now get the end of fire line extruding to the very end of the map in direction
	        var fireLineEnd = agentDC._position;
	        // The end is the first non-path tile, used as an exclusive bound in the loop below.
	        while (floor.IsFloorPathAt(fireLineEnd))
	        {
	        	fireLineEnd += model_step;	
	        }
	        
	        // now iterate over all tiles and search for players and monsters
            int numFireHits = 0;
            var iterator = fireLineStart;

            // cache if we are a player or a monster
            bool casterIsMonster = !(agentDC._character is Player);

            // Runs from the start tile up to, but not including, the end tile; the caster's own
            // tile is passed through and skipped by the agent check.
            for (iterator = fireLineStart; iterator != fireLineEnd; iterator += model_step)
            {
                // get Character at position
                var characterDC = Core.Game.Instance.GetDungeonFloor.GetCharacterAtPosition(iterator);
                if (characterDC != null && characterDC != agentDC)
                {
                    // cache if we are a player or a monster
                    bool targetIsMonster = !(characterDC._character is Player);
                    // monsters don't hit other monsters
                    if (casterIsMonster && targetIsMonster)
                    {
                        // A non-player caster skips non-player targets, so only the player can be
                        // hit by it.
                        continue;
                    }
                    // apply actual damage
                	characterDC._character.Hitpoints.Add(-_damage);
                    // Records the agent against each hit character, as the ring skill does.
                    agentDC._character.SetEnemyDead(characterDC._character);
                    numFireHits++;
                }
            }

            // play blesung audio asset
            MasterAudio.PlaySound("DungeonSkillFireColumn");

            // return hit or missed
            if (numFireHits == 0)
            {
                // The sound has already played even on a miss; only the camera shake is kept for
                // hits.
                return ApplyResult.MissedMonster;
            }

            // do the camera effect
            Core.Game.Instance._gameCamera.ShakeCamera();

            // we did hit a monster
            return ApplyResult.HitMonster;
        }

        public override void Upgrade()
        {
            // Damage grows by one per upgrade, while the point cost grows only every third
            // upgrade.
            _damage += 1;
            IncGPCostEveryThree();
        }

        public override string InfoString()
        {
            return "-" + _damage + " " + InfoFormat(_damage);
        }
    }
}
