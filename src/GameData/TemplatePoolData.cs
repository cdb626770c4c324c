/*
 * Keeps static lookup tables of character and item templates keyed by UniqueID, filled in batches
 * and read back by id. Both tables are static and so shared by every caller: ResetAll empties them
 * for everyone, and loading a batch whose ids already exist replaces the earlier templates instead
 * of failing.
 */
using Model.RPG.Characters;
using Model.RPG.Items;
using System.Collections.Generic;
using Tools;

namespace GameData
{
    public class TemplatePoolData
    {
        private static Dictionary<UniqueID, CharacterTemplate> _characters = new Dictionary<UniqueID, CharacterTemplate>();
        private static Dictionary<UniqueID, ItemTemplate> _items = new Dictionary<UniqueID, ItemTemplate>();

        public static void ResetAll()
        {
            _characters.Clear();
            _items.Clear();
        }

        public static CharacterTemplate FindCharacter(UniqueID id)
        {
            // This indexes directly, so an id that was never added throws KeyNotFoundException
            // rather than returning null.
            return _characters[id];
        }

        public static ItemTemplate FindItem(UniqueID id)
        {
            return _items[id];
        }

        public static void AddCharacterRange(CharacterTemplate.List characters)
        {
            foreach (CharacterTemplate c in characters)
            {
                UniqueID id = c._attr._uniqueID;

                // The placeholder add followed by the indexer assignment means the last template
                // with a given id wins; duplicates overwrite and never throw.
                if (!_characters.ContainsKey(id))
                {
                    _characters.Add(id, null);
                }
                _characters[id] = c;
            }
        }

        public static void AddItemRange(ItemTemplate.List items)
        {
            foreach (ItemTemplate i in items)
            {
                UniqueID id = i._uniqueID;

                if (!_items.ContainsKey(id))
                {
                    _items.Add(id, null);
                }
                _items[id] = i;
            }
        }
    }
}
