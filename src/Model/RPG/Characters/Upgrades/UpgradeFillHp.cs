/*
 * Refills hitpoints by adding the full maximum, and is offered only while they are below full.
 * Init marks it as available on boss floors too.
 */
namespace Model.RPG.Characters.Upgrades
{
    internal class UpgradeFillHp : Upgrade
    {
        public UpgradeFillHp()
        {
            /* NOP */
        }

        public override string AssetName
        {
            get
            {
                return "Upgrade_Fill_Hp";
            }
        }

        public override void Init()
        {
            _availableOnBossFloorToo = true;
            SetParameters("upgrade");
        }

        public override void Apply(Player player)
        {
            // Adds Max rather than the gap, for example 4 when the player is at 1 of 4.
            player.Hitpoints.Add(player.Hitpoints.Max);
        }

        public override bool CanApply(Player player)
        {
            return (player.Hitpoints.Current != player.Hitpoints.Max);
        }
    }
}
