/*
 * Raises normal damage by one, is offered on boss floors only, and keeps normal damage below
 * critical damage.
 */
namespace Model.RPG.Characters.Upgrades
{
    internal class UpgradeIncDamage : Upgrade
    {
        public UpgradeIncDamage()
        {
            /* NOP */
        }

        public override string AssetName
        {
            get
            {
                return "Upgrade_Plus_Damage";
            }
        }

        public override void Init()
        {
            _availableOnBossFloorOnly = true;
            SetParameters("upgrade");
        }

        public override void Apply(Player player)
        {
            player.Damage._normal += 1;
        }

        public override bool CanApply(Player player)
        {
            // With critical 5, normal 3 may rise to 4; then 4 < 4 fails, so normal ends at most at
            // critical minus one.
            return player.Damage._normal < player.Damage._critical - 1;
        }
    }
}
