/*
 * Creates the asset pools under the given root. A hidden Prefabs holder collects one blank object
 * per character, item and dungeon part id, and each pool's link array maps an id to its object.
 * Character and item ids are pulled from JSON resources by a regular expression. Dungeon part ids
 * come from fixed names, the layout tables and the rooms resource. Effect ids are listed in code,
 * each with the effect component it carries. Pools are stored on _game as they are built.
 * Multi-pool links cap the instances per id, at four unless a smaller count is given.
 */
using System.Collections.Generic;
using Core;
using Gui.Menu.Package;
using UnityEngine;
using View;
using static Host.SceneBuilder;

namespace Host
{
    /// <summary>The asset pools: a blank prefab for each character, item, dungeon part and effect id the code asks for.</summary>
    public partial class Scene
    {
        private void BuildPools(Transform root)
        {
            GameObject prefabs = Child(root, "Prefabs");
            // Deactivating the holder leaves every blank prefab under it inactive in the
            // hierarchy, while the pools can still point at them.
            prefabs.SetActive(false);

            _game._characterAssetPool = Child(root, "CharacterAssets").AddComponent<GraphicAssetPool>();
            List<GraphicAssetPool.GraphicAssetIDLink> characters = new List<GraphicAssetPool.GraphicAssetIDLink>();
            // Players and bestiary feed one sorted set, so an id found in both resources yields a
            // single prefab.
            foreach (string id in AssetIds("players", "bestiary"))
            {
                characters.Add(new GraphicAssetPool.GraphicAssetIDLink { _assetID = id, _assetView = CharacterPrefab(prefabs.transform, id) });
            }
            _game._characterAssetPool._graphicAssetIDLink = characters.ToArray();

            _game._itemAssetPool = Child(root, "ItemAssets").AddComponent<GraphicAssetPool>();
            List<GraphicAssetPool.GraphicAssetIDLink> items = new List<GraphicAssetPool.GraphicAssetIDLink>();
            foreach (string id in AssetIds("items"))
            {
                // Items get a DungeonItemView and an Animation but no mesh components, unlike the
                // dungeon parts.
                GameObject item = Child(prefabs.transform, id);
                item.AddComponent<View.Items.DungeonItemView>();
                item.AddComponent<Animation>();
                items.Add(new GraphicAssetPool.GraphicAssetIDLink { _assetID = id, _assetView = item });
            }
            _game._itemAssetPool._graphicAssetIDLink = items.ToArray();

            GraphicAssetPool dungeon = Child(root, "DungeonAssets").AddComponent<GraphicAssetPool>();
            List<GraphicAssetPool.GraphicAssetIDLink> parts = new List<GraphicAssetPool.GraphicAssetIDLink>();
            foreach (string id in DungeonPartIds())
            {
                GameObject part = Child(prefabs.transform, id);
                part.AddComponent<MeshFilter>();
                part.AddComponent<MeshRenderer>();
                // Only ids beginning with "door" get a door view, with its own Animation assigned
                // to it. Every other part carries just a mesh filter and a renderer.
                if (id.StartsWith("door"))
                {
                    part.AddComponent<View.Dungeon.DungeonDoorView>()._animation = part.AddComponent<Animation>();
                }
                parts.Add(new GraphicAssetPool.GraphicAssetIDLink { _assetID = id, _assetView = part });
            }
            dungeon._graphicAssetIDLink = parts.ToArray();
            // The dungeon pool is both the only named dungeon pool, under "dungeon", and the
            // current one.
            _game._dungeonAssetPools = new Game.GraphicAssetPoolByName[] { new Game.GraphicAssetPoolByName { _name = "dungeon", _assetPool = dungeon } };
            _game._currentDungeonAssetPool = dungeon;

            _game._specialPanelAssets = Child(root, "SpecialPanels").AddComponent<GraphicAssetPool>();
            // The special-panel pool exists but is given an empty link array.
            _game._specialPanelAssets._graphicAssetIDLink = new GraphicAssetPool.GraphicAssetIDLink[0];

            _game._visualEffectPool = Child(root, "VisualEffects").AddComponent<View.VisualEffects.VisualEffectPool>();
            // Effect objects are built under the effect pool's own transform, not under the
            // Prefabs holder. Each one starts inactive.
            _game._visualEffectPool._graphicAssetIDLink = VisualEffects(_game._visualEffectPool.transform);

            _game._TweetingStarsPool = Child(root, "TweetingStarsPool").AddComponent<GraphicAssetMultiPool>();
            _game._TweetingStarsPool._graphicAssetIDLink = MultiLinks(_game._TweetingStarsPool.transform, new[] { "TweetingStars" });
            // Index 0 is the single TweetingStars link created just above. Its Stars child gets a
            // Rotate component.
            Child(_game._TweetingStarsPool._graphicAssetIDLink[0]._assetView.transform, "Stars").AddComponent<View.VisualEffects.Rotate>();
        }

        /// <summary>
        /// Gives each id an inactive object with a MeshRenderer and a cap of four instances. No
        /// effect script is added, unlike in VisualEffects.
        /// </summary>
        private static GraphicAssetMultiPool.GraphicAssetIDLink[] MultiLinks(Transform parent, IEnumerable<string> ids)
        {
            List<GraphicAssetMultiPool.GraphicAssetIDLink> links = new List<GraphicAssetMultiPool.GraphicAssetIDLink>();
            foreach (string id in ids)
            {
                GameObject view = Child(parent, id);
                view.SetActive(false);
                view.AddComponent<MeshRenderer>();
                links.Add(new GraphicAssetMultiPool.GraphicAssetIDLink { _assetID = id, _assetView = view, _maxInstances = 4 });
            }
            return links.ToArray();
        }

        /// <summary>
        /// The Animator is added first so the character view can be pointed at it. A ScrollOverlay
        /// child with its own renderer is added as well.
        /// </summary>
        private static GameObject CharacterPrefab(Transform parent, string id)
        {
            GameObject character = Child(parent, id);
            Animator animator = character.AddComponent<Animator>();
            View.Characters.DungeonCharacterView view = character.AddComponent<View.Characters.DungeonCharacterView>();
            view._animator = animator;
            Child(character.transform, "ScrollOverlay").AddComponent<MeshRenderer>();
            return character;
        }

        /// <summary>The "assetid" values of the given JSON resources: the scene has a blank prefab for each.</summary>
        private static IEnumerable<string> AssetIds(params string[] resources)
        {
            // A SortedSet drops duplicate ids and keeps them in order, so the order of the prefabs
            // and links does not depend on the order of the files.
            SortedSet<string> ids = new SortedSet<string>();
            foreach (string resource in resources)
            {
                TextAsset text = Resources.Load(resource) as TextAsset;
                // A resource that is missing, or is not a text asset, gives null from the cast and
                // is skipped.
                if (text == null)
                {
                    continue;
                }
                // The pattern matches "assetid" and "iconid" keys in any case, with any whitespace
                // around the colon, and captures the quoted value. For example, "AssetId" : "bat"
                // yields bat, and an empty value does not match.
                foreach (System.Text.RegularExpressions.Match match in System.Text.RegularExpressions.Regex.Matches(text.text, "\"(?:assetid|iconid)\"\\s*:\\s*\"([^\"]+)\"", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                {
                    ids.Add(match.Groups[1].Value);
                }
            }
            return ids;
        }

        /// <summary>The dungeon parts the floor view asks for: the fixed names, those of the layout tables and those the room definitions name.</summary>
        private static IEnumerable<string> DungeonPartIds()
        {
            // These fixed names are always present, whatever the tables and rooms add.
            SortedSet<string> ids = new SortedSet<string> { "wall", "wall01", "wall02", "wall03", "floor", "floor01", "floor02", "floor03", "floor04", "door_element", "corner", "corner outer",
                "wall_cavity", "wall_cavity_slab_01", "wall_cavity_slab_02", "wall_cavity_spiderwebs", "wall_cavity_spiderwebs_left", "wall_cavity_spiderwebs_right", "wall_cavity_spiderweb_left" };
            // The values of both layout tables are merged in, so every part or door name the
            // builder can map to also gets a prefab.
            ids.UnionWith(Model.Dungeon.AbstractDungeonBuilder.LayoutToPartName.Values);
            ids.UnionWith(Model.Dungeon.AbstractDungeonBuilder.LayoutToDoorName.Values);
            TextAsset rooms = Resources.Load("rooms") as TextAsset;
            // The rooms resource must exist and parse to an object with a "rooms" list. Each room
            // is cast to a dictionary, and each listed key to a list of strings.
            foreach (object room in (List<object>)((Dictionary<string, object>)MiniJSON.Json.Deserialize(rooms.text))["rooms"])
            {
                foreach (string key in new[] { "parts", "flooritems", "wallitems" })
                {
                    // A room without one of these three keys simply adds nothing for it.
                    if (((Dictionary<string, object>)room).TryGetValue(key, out object names))
                    {
                        ids.UnionWith(((List<object>)names).ConvertAll(name => (string)name));
                    }
                }
            }
            // An empty name from any source is dropped so that no prefab gets a blank id. Remove
            // does nothing when none is there.
            ids.Remove(string.Empty);
            return ids;
        }

        /// <summary>The effects the code asks the pool for, each a blank object carrying the effect script its callers look up.</summary>
        private static GraphicAssetMultiPool.GraphicAssetIDLink[] VisualEffects(Transform parent)
        {
            List<GraphicAssetMultiPool.GraphicAssetIDLink> links = new List<GraphicAssetMultiPool.GraphicAssetIDLink>();
            // Each effect is an inactive object with a MeshRenderer and the effect component T,
            // capped at four instances unless a count is passed.
            void Add<T>(string id, int instances = 4) where T : View.VisualEffects.VisualEffect
            {
                GameObject view = Child(parent, id);
                view.SetActive(false);
                view.AddComponent<MeshRenderer>();
                view.AddComponent<T>();
                links.Add(new GraphicAssetMultiPool.GraphicAssetIDLink { _assetID = id, _assetView = view, _maxInstances = instances });
            }
            Add<View.VisualEffects.AttackSelectionEffect>("AttackSelection");
            Add<View.VisualEffects.VisualEffect>("Defeated");
            Add<View.VisualEffects.VisualEffect>("Disappear");
            Add<View.VisualEffects.VisualEffect>("MonsterSpawn");
            Add<View.VisualEffects.ViewPositionInterpolation>("SwordBlueFireTrail");
            Add<View.VisualEffects.ViewPositionInterpolation>("DSFire");
            Add<View.VisualEffects.LoseHitpoint>("LoseHPPlayer");
            Add<View.VisualEffects.LoseHitpoint>("LoseHPBeast");
            Add<View.VisualEffects.ViewFollowGameObject>("DSHeal");
            // Ring of fire and fire rain are capped at one instance each.
            Add<View.VisualEffects.RingOfFireEffect>("DSRingOfFire", 1);
            Add<View.VisualEffects.RainFireEffect>("DSFireRain", 1);
            Add<View.VisualEffects.LineOfFireEffect>("DSColumnOfFire");
            Add<View.VisualEffects.LineOfFireEffect>("DSRowOfFire");
            Add<View.VisualEffects.FreezeEffects.FreezeEffectSequence>("DSFreeze");
            foreach (string id in new[] { "FreezeOverlay", "SleepOverlay" })
            {
                Add<View.VisualEffects.FreezeEffects.FreezeEffectIceBlock>(id);
                // The overlay just added is the last link, so the Billboard goes onto the
                // FreezeOverlay or SleepOverlay object itself.
                links[links.Count - 1]._assetView.AddComponent<View.Camera.Billboard>();
            }
            // A second pass over the links adds the children that some effects need, matched by
            // id.
            foreach (GraphicAssetMultiPool.GraphicAssetIDLink link in links)
            {
                Transform view = link._assetView.transform;
                switch (link._assetID)
                {
                    case "DSColumnOfFire":
                    case "DSRowOfFire":
                        // The column effect faces E and the row effect faces N. Each then gets
                        // sixteen children, Fire0 to Fire15, each with its own interpolation.
                        view.GetComponent<View.VisualEffects.LineOfFireEffect>()._direction = link._assetID == "DSColumnOfFire" ? MathExtension.int2.DirectionName.E : MathExtension.int2.DirectionName.N;
                        for (int i = 0; i < 16; i++)
                        {
                            Child(view, "Fire" + i).AddComponent<View.VisualEffects.ViewPositionInterpolation>();
                        }
                        break;
                    case "DSFireRain":
                        // Fire rain gets eight bare children, Drop0 to Drop7.
                        for (int i = 0; i < 8; i++)
                        {
                            Child(view, "Drop" + i);
                        }
                        break;
                    case "DSFreeze":
                        View.VisualEffects.FreezeEffects.FreezeEffectSequence freeze = view.GetComponent<View.VisualEffects.FreezeEffects.FreezeEffectSequence>();
                        // The freeze sequence's only effect is an IceBlock child with its own
                        // renderer and billboard.
                        View.VisualEffects.FreezeEffects.FreezeEffectIceBlock block = Child(view, "IceBlock").AddComponent<View.VisualEffects.FreezeEffects.FreezeEffectIceBlock>();
                        block.gameObject.AddComponent<MeshRenderer>();
                        block.gameObject.AddComponent<View.Camera.Billboard>();
                        freeze._effects = new View.VisualEffects.VisualEffect[] { block };
                        break;
                }
            }
            // ScrollOverlay and CombatLight are added after the child pass as plain objects
            // without an effect script, so the switch never sees them.
            foreach (string id in new[] { "ScrollOverlay", "CombatLight" })
            {
                GameObject view = Child(parent, id);
                view.SetActive(false);
                view.AddComponent<MeshRenderer>();
                links.Add(new GraphicAssetMultiPool.GraphicAssetIDLink { _assetID = id, _assetView = view, _maxInstances = 4 });
            }
            return links.ToArray();
        }

    }
}
