/*
 * Checks how view effects driven by EngineLoop in 0.1 second frames behave over their lifetime.
 * Pooled effects are placed on the grid and call back once when their lifetime ends, a projectile
 * moves at a set speed, a freeze sequence reports itself, and forced stops work per id. MakePool
 * builds a pool from inactive source objects, and Frames advances time.
 */
using System.Collections.Generic;
using MathExtension;
using UnityEngine;
using View;
using View.VisualEffects;
using Xunit;

namespace Game.Tests
{
    public class VisualEffectTests
    {
        /// <summary>
        /// Each (id, instances) pair becomes an inactive child source with a 0.5 second
        /// VisualEffect, linked under its id with instances as the cap.
        /// </summary>
        static VisualEffectPool MakePool(params (string id, int instances)[] links)
        {
            var poolGo = new GameObject("VisualEffectPool");
            var pool = poolGo.AddComponent<VisualEffectPool>();
            var list = new List<GraphicAssetMultiPool.GraphicAssetIDLink>();
            foreach (var (id, instances) in links)
            {
                var source = new GameObject(id);
                source.transform.parent = poolGo.transform;
                source.AddComponent<VisualEffect>()._lifeTime = 0.5f;
                source.SetActive(false);
                list.Add(new GraphicAssetMultiPool.GraphicAssetIDLink { _assetID = id, _assetView = source, _maxInstances = instances });
            }
            pool._graphicAssetIDLink = list.ToArray();
            return pool;
        }

        /// <summary>
        /// Each step advances 0.1 seconds, so Frames(3) covers 0.3 seconds.
        /// </summary>
        static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                EngineLoop.Step(0.1f);
        }

        [Fact]
        public void AnEffectStartedWithACallbackCallsItOnceWhenDone()
        {
            var pool = MakePool(("Spark", 1));
            var calls = new List<VisualEffect>();
            VisualEffect vfx = pool.StartVisualEffect("Spark", new int2(2, 3), new int2(2, 3), calls.Add);

            Assert.True(vfx.gameObject.activeSelf);
            // Grid (2, 3) maps to world (2, 0, 3): the second grid coordinate goes to z and height
            // stays 0.
            Assert.Equal(new Vector3(2, 0, 3), vfx.transform.position);
            // At 0.3 seconds the 0.5 second lifetime has not ended. By 1.3 seconds the callback
            // has run once with the effect, and the effect is inactive.
            Frames(3);
            Assert.Empty(calls);
            Frames(10);
            Assert.Equal(new[] { vfx }, calls);
            Assert.False(vfx.gameObject.activeSelf);
        }

        [Fact]
        public void AProjectileArrivesAtItsTargetAndThenCallsBack()
        {
            var go = new GameObject("Shot");
            var shot = go.AddComponent<ViewPositionInterpolation>();
            shot._unitsPerSecond = 10f;
            int calls = 0;
            shot.InitEffect(new int2(0, 0), new int2(4, 0));
            shot.StartEffect(e => calls++);
            Frames(2);
            Assert.Equal(0, calls);
            // At 10 units per second, 0.2 seconds covers 2 of the 4 units, so x is 2 with no
            // callback yet. By 0.7 seconds the shot has arrived and called back once.
            Assert.Equal(2f, go.transform.position.x, 3);
            Frames(5);
            Assert.Equal(1, calls);
        }

        [Fact]
        public void AFreezeSequenceCallsBackAfterItsLastEffect()
        {
            var sequence = new GameObject("DSFreeze").AddComponent<View.VisualEffects.FreezeEffects.FreezeEffectSequence>();
            var ice = new GameObject("IceBlock").AddComponent<VisualEffect>();
            ice._lifeTime = 0.5f;
            sequence._effects = new[] { ice };
            var calls = new List<VisualEffect>();
            sequence.StartEffect(calls.Add);
            Frames(3);
            Assert.Empty(calls);
            Frames(10);
            // The callback receives the sequence itself, not its ice block effect.
            Assert.Equal(new VisualEffect[] { sequence }, calls);
        }

        [Fact]
        public void ForceStopAllEffectStopsEveryRunningEffectOfAnId()
        {
            var pool = MakePool(("Spark", 3), ("Glow", 1));
            int sparks = 0, glows = 0;
            var started = new List<VisualEffect>();
            for (int i = 0; i < 3; i++)
                started.Add(pool.StartVisualEffect("Spark", int2.zero, int2.zero, e => sparks++));
            VisualEffect glow = pool.StartVisualEffect("Glow", int2.zero, int2.zero, e => glows++);
            // Three distinct instances show that the cap of 3 lets every Spark run at once.
            Assert.Equal(3, new HashSet<VisualEffect>(started).Count);

            // Forcing Spark deactivates all three Sparks and runs each of their callbacks once,
            // while Glow keeps running.
            pool.ForceStopAllEffect("Spark");
            Assert.All(started, e => Assert.False(e.gameObject.activeSelf));
            Assert.Equal(3, sparks);
            Assert.True(glow.gameObject.activeSelf);
            Assert.Equal(0, glows);

            // Glow still ends on its own lifetime and calls back once.
            Frames(10);
            Assert.Equal(3, sparks);    // no second call
            Assert.Equal(1, glows);
        }
    }
}
