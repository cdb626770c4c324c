// Stand-in for the tween library's tween types (AbstractGoTween, GoTween): one tween moves its
// target's properties linearly from their values at its first frame to the end values over its
// duration, then calls onComplete.
using System.Collections.Generic;

public abstract class AbstractGoTween
{
}

public class GoTween : AbstractGoTween
{
    private readonly object _target;
    private readonly float _duration;
    private readonly List<GoTweenProperty> _properties;
    private readonly System.Action<AbstractGoTween> _onComplete;
    private float _elapsed;
    private bool _started;

    /// <summary>False once the tween has completed or been removed.</summary>
    internal bool running = true;

    internal GoTween(object target, float duration, GoTweenConfig config)
    {
        _target = target;
        _duration = duration;
        _properties = new List<GoTweenProperty>(config.properties);
        _onComplete = config.onCompleteHandler;
    }

    /// <summary>Moves one frame on; true once the end is reached.</summary>
    internal bool Advance(float deltaTime)
    {
        bool alive = !(_target is UnityEngine.Object engineObject && engineObject == null);
        if (!_started)
        {
            _started = true;
            if (alive)
            {
                foreach (GoTweenProperty property in _properties)
                {
                    property.Start(_target);
                }
            }
        }
        _elapsed += deltaTime;
        float t = (_duration <= 0f || _elapsed >= _duration) ? 1f : _elapsed / _duration;
        if (alive)
        {
            foreach (GoTweenProperty property in _properties)
            {
                property.Apply(t);
            }
        }
        return t >= 1f;
    }

    internal void RunOnComplete()
    {
        if (_onComplete != null)
        {
            _onComplete(this);
        }
    }
}
