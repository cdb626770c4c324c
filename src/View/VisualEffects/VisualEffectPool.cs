using UnityEngine;
using Adapter.Characters;
using Adapter.Floors;
using MathExtension;

namespace View.VisualEffects
{
    /// <summary>
    /// The pool of effect objects by id. An id's objects are handed out in turn (the ring of
    /// GraphicAssetMultiPool), so an effect that is still running is restarted when its slot comes
    /// round again; cloned effects are fresh copies owned by the character they are started on.
    /// </summary>
    public class VisualEffectPool : GraphicAssetMultiPool
    {
        public VisualEffect GetVisualEffect(string id)
        {
            return GetGraphicAssetByID(id).GetComponent<VisualEffect>();
        }

        public VisualEffect StartVisualEffect(string id, DungeonCharacterAdapter from, DungeonCharacterAdapter to,
            DungeonFloorAdapter floor, VoidVisualEffect onEffectFinishCallback)
        {
            VisualEffect vfx = GetVisualEffect(id);
            vfx.InitEffect(from, to, floor);
            vfx.RegisterEffect(id, from, to);
            vfx.StartEffect(onEffectFinishCallback);
            return vfx;
        }

        public VisualEffect StartVisualEffect(string id, int2 from, int2 to, VoidVisualEffect onEffectFinishCallback = null)
        {
            return StartVisualEffect(GetVisualEffect(id), from, to, onEffectFinishCallback);
        }

        public VisualEffect StartVisualEffect(VisualEffect vfx, int2 from, int2 to, VoidVisualEffect onEffectFinishCallback)
        {
            vfx.InitEffect(from, to);
            vfx.StartEffect(onEffectFinishCallback);
            return vfx;
        }

        /// <summary>
        /// Starts a copy of the id's effect on the character; the copy is destroyed when it ends.
        /// </summary>
        public VisualEffect StartClonedVisualEffect(string id, DungeonCharacterAdapter character)
        {
            GameObject source = GetGraphicAssetByID(id);
            GameObject copy = CopyGraphicAsset(source);
            copy.transform.parent = source.transform.parent;
            copy.SetActive(true);
            VisualEffect vfx = copy.GetComponent<VisualEffect>();
            vfx.InitEffect(character, character, Core.Game.Instance.GetFloorAdapter);
            vfx.StartEffect(DestroyClonedEffect);
            return vfx;
        }

        /// <summary>
        /// Stops every running effect of the id; an unknown id does nothing.
        /// </summary>
        public void ForceStopAllEffect(string id)
        {
            if (!Contains(id))
            {
                return;
            }
            foreach (GameObject go in AssetPools[id]._gameObjects)
            {
                if (go == null || !go.activeSelf)
                {
                    continue;
                }
                VisualEffect vfx = go.GetComponent<VisualEffect>();
                if (vfx != null)
                {
                    vfx.ForceStopEffect();
                }
            }
        }

        private void DestroyClonedEffect(VisualEffect vfx)
        {
            if (vfx != null)
            {
                Destroy(vfx.gameObject);
            }
        }
    }
}
