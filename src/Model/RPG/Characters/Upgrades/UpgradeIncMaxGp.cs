/*
 * Raises maximum Geniuspoints by one, and is offered on boss floors too.
 */
namespace Model.RPG.Characters.Upgrades
{
    internal class UpgradeIncMaxGp : Upgrade
    {
        public UpgradeIncMaxGp()
        {
            /* NOP */
        }

        public override string AssetName
        {
            get
            {
                return "Upgrade_Plus_Gp";
            }
        }

        public override void Init()
        {
            _availableOnBossFloorToo = true;
            SetParameters("upgrade");
        }

        public override void Apply(Player player)
        {
            player.Geniuspoints.IncreaseMax(1);
            player.Geniuspoints.Add(1);
        }

        public override bool CanApply(Player player)
        {
            // Requires full points and a maximum under 13, so 12 is the last maximum that can
            // grow. Adding one to current after raising the maximum keeps the player full.
            return (player.Geniuspoints.Current == player.Geniuspoints.Max && player.Geniuspoints.Max < 13);
        }
    }
}
