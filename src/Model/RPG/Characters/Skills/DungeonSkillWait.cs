/*
 * Spends the skill's Geniuspoint cost and plays a sound, with no other effect on the dungeon; it
 * reports Success whenever the player can pay and cannot be upgraded.
 */
using Model.Dungeon;

namespace Model.RPG.Characters.Skills
{
    public class DungeonSkillWait : DungeonSkill, ISkillInt1
    {
        public DungeonSkillWait()
        {
            // NOP 
        }

        public DungeonSkillWait(int gpCost)
        {
            _gpCost = gpCost;
        }

        #region ISkill implementation
        public override string AssetName
        {
            get
            {
                return "DSWait";
            }
        }
        #endregion
        #region ISkillInt1 implementation

        /// <summary>
        /// Always reports 1, and SetInt1 discards its value, so this skill's Int1 cannot be
        /// changed.
        /// </summary>
        public int GetInt1
        {
            get
            {
                return 1;
            }
        }

        public int SetInt1
        {
            set
            {
                // NOP
            }
        }
        #endregion

        public override ApplyResult Apply( DungeonCharacter agentDC, DungeonCharacter unusedDC )
        {
            // Unlike the other dungeon skills, the Player cast runs even when the cost is zero, so
            // any non-Player caster throws here.
            var player = (Player)agentDC._character;
            if (player.Geniuspoints.Current < _gpCost)
            {
                return ApplyResult.Failed;
            }
            player.Geniuspoints.Add(-_gpCost);

            // do a grain
            MasterAudio.PlaySound("SkillWait");
            return ApplyResult.Success;
        }

        public override void Upgrade()
        {
            /* NOP */
        }

        /// <summary>
        /// Refuses upgrades for every player, regardless of the base rules.
        /// </summary>
        public override bool CanUpgrade( Player player )
        {
            return false;
        }

        public override string UpgradeInfoString(bool upgrade)
        {
            // Passes itself as both the current and the upgraded skill, since nothing changes on
            // upgrade.
            return UpgradeInfoStringFormatter(upgrade, this, this);
        }
    }
}
