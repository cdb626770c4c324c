/*
 * Holds static references to a dungeon-skills view and a player, shared by every user of the
 * class.
 */
using Adapter.Characters;
using Gui.Bar;
using Model.RPG.Characters;

namespace Gui.Combat
{
    public class GuiCombatAdapter
    {
        public static GuiDungeonSkills _combat;
        public static Player _player;
        public GuiCombatAdapter() {}

        public static void UpdateValues()
        {
        }
    }
}
