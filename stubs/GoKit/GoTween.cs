// Stand-in for the tween library's tween types (AbstractGoTween, GoTween, GoTweenState): one tween
// moves its target's properties linearly from their values at its first frame to the end values
// over its duration, then calls onComplete.
using System.Collections.Generic;

public enum GoTweenState
{
    Running,
    Complete,
    Destroyed
}

public abstract class AbstractGoTween
{
    public GoTweenState state { get; internal set; }
    public float duration { get; protected set; }
    public float elapsed { get; protected set; }
}

public class GoTween : AbstractGoTween
{
    private readonly List<GoTweenProperty> _properties;
    private readonly System.Action<AbstractGoTween> _onComplete;
    private bool _started;

    public object target { get; private set; }

    internal GoTween(object target, float duration, GoTweenConfig config)
    {
        this.target = target;
        this.duration = duration;
        _properties = new List<GoTweenProperty>(config.properties);
        _onComplete = config.onCompleteHandler;
        state = GoTweenState.Running;
    }

    /// <summary>Moves one frame on; true once the end is reached.</summary>
    internal bool Advance(float deltaTime)
    {
        bool alive = !(target is UnityEngine.Object engineObject && engineObject == null);
        if (!_started)
        {
            _started = true;
            if (alive)
            {
                foreach (GoTweenProperty property in _properties)
                {
                    property.Start(target);
                }
            }
        }
        elapsed += deltaTime;
        float t = (duration <= 0f || elapsed >= duration) ? 1f : elapsed / duration;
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
