/*
 * Base for upgrades that add a dungeon skill to the player. It allows at most four such skills and
 * holds each skill object only once.
 */
namespace Model.RPG.Characters.Upgrades
{
    public abstract class UpgradeAddDSAbstract : Upgrade
    {
        protected UpgradeAddDSAbstract() : base()
        {
        }

        public override void Apply(Player player)
        {
            player._dungeonSkills.Add(_skill);
        }

        public override bool CanApply(Player player)
        {
            return (player._dungeonSkills.Count < 4) &&
                (player.Geniuspoints.Max >= _gpBaseCost) &&
                (!player._dungeonSkills.Contains(_skill));
        }

        public override bool CanUpgrade(Player player)
        {
    	    // Upgrading is considered only once the player holds this skill; the skill's own
    	    // CanUpgrade then decides.
    	    if (player._dungeonSkills.Contains(_skill))
    	    {
    		    return _skill.CanUpgrade(player);
    	    }
    	    return false;
        }
    }
}
