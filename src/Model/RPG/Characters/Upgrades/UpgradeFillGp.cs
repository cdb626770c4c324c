/*
 * Refills Geniuspoints by adding the full maximum, and is offered only while they are below full.
 * Init marks it as available on boss floors too.
 */
namespace Model.RPG.Characters.Upgrades
{
    internal class UpgradeFillGp : Upgrade
    {
        public UpgradeFillGp()
        {
            /* NOP */
        }

        public override string AssetName
        {
            get
            {
                return "Upgrade_Fill_Gp";
            }
        }

        public override void Init()
        {
            _availableOnBossFloorToo = true;
            SetParameters("upgrade");
        }

        public override void Apply(Player player)
        {
            // Adds Max rather than the missing amount, for example 5 when the player is at 2 of 5.
            player.Geniuspoints.Add(player.Geniuspoints.Max);
        }

        public override bool CanApply(Player player)
        {
            return (player.Geniuspoints.Current != player.Geniuspoints.Max);
        }
    }
}
