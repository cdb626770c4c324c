/*
 * Raises maximum hitpoints by one, and is offered on boss floors too.
 */
namespace Model.RPG.Characters.Upgrades
{
    internal class UpgradeIncMaxHp : Upgrade
    {
        public UpgradeIncMaxHp()
        {
            /* NOP */
        }

        public override string AssetName
        {
            get
            {
                return "Upgrade_Plus_Hp";
            }
        }

        public override void Init()
        {
            _availableOnBossFloorToo = true;
            SetParameters("upgrade");
        }

        public override void Apply(Player player)
        {
            player.Hitpoints.IncreaseMax(1);
            player.Hitpoints.Add(1);
        }

        public override bool CanApply(Player player)
        {
            // Requires full hitpoints and a maximum under 9, so 8 is the last maximum that can
            // grow. Adding one after raising the maximum keeps the player at full health.
            return (player.Hitpoints.Current == player.Hitpoints.Max && player.Hitpoints.Max < 9);
        }
    }
}
