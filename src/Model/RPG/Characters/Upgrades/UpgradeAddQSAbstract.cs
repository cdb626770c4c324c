/*
 * Base for upgrades that add a quiz skill. Apply appends the skill object, and CanApply requires
 * fewer than four quiz skills, enough maximum Geniuspoints and no second copy of this skill.
 */
namespace Model.RPG.Characters.Upgrades
{
    public abstract class UpgradeAddQSAbstract : Upgrade
    {
        protected UpgradeAddQSAbstract() : base()
        {
        }

        public override void Apply(Player player)
        {
            player._questionSkills.Add(_skill);
        }

        public override bool CanApply(Player player)
        {
            return (player._questionSkills.Count < 4) 
                && (player.Geniuspoints.Max >= _gpBaseCost) 
                && (!player._questionSkills.Contains(_skill));
        }
    }
}
