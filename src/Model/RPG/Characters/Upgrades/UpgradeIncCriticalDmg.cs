/*
 * Raises the player's critical damage by one, is offered on boss floors only, and stops once
 * critical damage reaches 9.
 */
namespace Model.RPG.Characters.Upgrades
{
    internal class UpgradeIncCriticalDmg : Upgrade
    {
        const int MaxDamage = 9;

        public UpgradeIncCriticalDmg()
        {
            /* NOP */
        }

        public override string AssetName
        {
            get
            {
                return "Upgrade_Plus_CriticalDamage";
            }
        }

        public override void Init()
        {
            _availableOnBossFloorOnly = true;
            SetParameters("upgrade");
        }

        public override void Apply(Player player)
        {
            player.Damage._critical += 1;
        }

        public override bool CanApply(Player player)
        {
            // At 8 the upgrade is still allowed and brings critical damage to 9; from then on it
            // is refused.
            if (player.Damage._critical >= MaxDamage)
            {
                return false;
            }
    	    return true;
        }
    }
}
