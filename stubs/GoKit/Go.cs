// Stand-in for the tween library's static entry point (Go): keeps the live tweens and advances them
// every frame from a hidden runner object, made on first use.
using System.Collections.Generic;
using UnityEngine;

public static class Go
{
    private static readonly List<GoTween> _tweens = new List<GoTween>();
    private static GoTweenRunner _runner;

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        GoTween tween = new GoTween(target, duration, config);
        _tweens.Add(tween);
        if (_runner == null)
        {
            _runner = new GameObject("GoTweenRunner").AddComponent<GoTweenRunner>();
        }
        return tween;
    }

    /// <summary>Drops the tween without completing it: its onComplete never runs.</summary>
    public static void removeTween(AbstractGoTween tween)
    {
        GoTween goTween = tween as GoTween;
        if (goTween != null && _tweens.Remove(goTween))
        {
            goTween.running = false;
        }
    }

    /// <summary>Drops every tween without completing any.</summary>
    public static void removeAllTweens()
    {
        foreach (GoTween tween in _tweens)
        {
            tween.running = false;
        }
        _tweens.Clear();
    }

    /// <summary>
    /// Advances the tweens that were running when the frame began; finished ones leave the list
    /// before their onComplete runs, so a callback may start new tweens (they move next frame).
    /// </summary>
    internal static void Advance(float deltaTime)
    {
        foreach (GoTween tween in _tweens.ToArray())
        {
            if (!tween.running)
            {
                continue;
            }
            if (tween.Advance(deltaTime))
            {
                _tweens.Remove(tween);
                tween.running = false;
                tween.RunOnComplete();
            }
        }
    }
}

/// <summary>
/// The hidden component whose Update drives all tweens. Only the engine's reset destroys it, and
/// the tweens of the old run go with it.
/// </summary>
internal class GoTweenRunner : MonoBehaviour
{
    private void Update()
    {
        Go.Advance(Time.deltaTime);
    }

    private void OnDestroy()
    {
        Go.removeAllTweens();
    }
}
