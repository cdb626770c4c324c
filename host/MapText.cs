/*
 * Renders the current dungeon floor as lines of characters for a text host. The first line gives
 * the floor number and the camera's orthographic size, then one line per map row, and last the
 * local hero's name, position and hitpoints when there is a hero. Draw walks every cell and asks
 * Cell for its character. Cell checks in a fixed order: unseen cells first, then visible
 * characters, items, door views, the limited exit, and finally the map tile itself.
 */
using System.Text;
using Adapter.Floors;
using MathExtension;
using Model.Dungeon;
using Tools.LevelGenerator;

namespace Host
{
    /// <summary>
    /// Draws the current floor as text, north at the top, in place of the renderer: '#' wall,
    /// '.' floor, '+' closed door (also the exit's until it opens), '/' open door, '<' and '>'
    /// stairs, 'o' a floor item in the way, '@' the hero, a shown monster's first letter, '$' a
    /// chest, '?' a quiz chest, blank where the hero has seen nothing yet or nothing is built.
    /// </summary>
    public static class MapText
    {
        public static string Draw(DungeonFloorAdapter adapter)
        {
            DungeonFloor floor = adapter._dungeonFloor;
            Map map = floor._map;
            StringBuilder text = new StringBuilder();
            // The invariant culture keeps '.' as the decimal separator on any locale, and "0.##"
            // drops trailing zeros, so a size of 6 prints as "6" and 6.5 as "6.5".
            text.AppendLine("floor " + floor._currentFloor + ", camera size " + UnityEngine.Camera.main.orthographicSize.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
            // Rows run from the highest y down to 0 so that north is on top; with a height of 3
            // the lines are y = 2, 1, 0.
            for (int y = map._height - 1; y >= 0; y--)
            {
                for (int x = 0; x < map._width; x++)
                {
                    text.Append(Cell(adapter, floor, new int2(x, y)));
                }
                text.AppendLine();
            }
            DungeonCharacter player = floor.GetLocalPlayer;
            // Without a local player the footer line is left out.
            if (player != null)
            {
                text.AppendLine("hero " + player._character.Name + " at " + player._position.x + "," + player._position.y
                    + " hp " + player._character.Hitpoints.Current + "/" + player._character.Hitpoints.Max);
            }
            return text.ToString();
        }

        private static char Cell(DungeonFloorAdapter adapter, DungeonFloor floor, int2 position)
        {
            Color32Map visibility = adapter._dungeonFloorView._visibilityColorMap;
            // With no visibility map, every cell is drawn as if it had been seen.
            if (visibility != null && visibility.GetCellValue(position.x, position.y).a == Color32Map.Visibility.Unknown)
            {
                return ' ';
            }
            DungeonCharacter character = floor.GetCharacterAtPosition(position);
            // A character whose view is disabled is not drawn, so its cell falls through to the
            // item, door or tile beneath it.
            if (character != null && adapter.GetCharacterAdapter(character._character).GetDungeonView.isEnabled)
            {
                // Other characters show the lowercased first letter of their name, so "Goblin"
                // draws as 'g'.
                return character == floor.GetLocalPlayer ? '@' : char.ToLowerInvariant(character._character.Name[0]);
            }
            if (floor.HasItemsAtPosition(position))
            {
                // Only the first item on the cell decides the sign.
                return floor.GetItemsAtPosition(position)[0]._item.Type == Model.RPG.Items.Item.ItemType.QuizChest ? '?' : '$';
            }
            View.Dungeon.DungeonDoorView door;
            if (adapter._dungeonFloorView._dungeonDoors != null && adapter._dungeonFloorView._dungeonDoors.TryGetValue(position, out door))
            {
                return door.IsOpen ? '/' : '+';
            }
            Core.Game game = Core.Game.Instance;
            // The exit only gets this check when no door view is registered at its position,
            // because door views are checked first.
            if (game.CurrentFloorSettings.hasLimit && position == game.CurrentFloorSettings.exit)
            {
                return '+';
            }
            switch (floor._map.GetCell(position))
            {
                case Map.Tile.DirtFloor:
                    return '.';
                case Map.Tile.PrevFloor:
                    return '<';
                case Map.Tile.NextFloor:
                    return '>';
                case Map.Tile.Solid:
                    return 'o';
                case Map.Tile.Unused:
                    return ' ';
                default:
                    // Any tile not listed above, walls included, draws as '#'.
                    return '#';
            }
        }
    }
}
