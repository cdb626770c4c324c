// Stand-in for the tween library's property tweens: each sets one named property of the target
// by reflection.
using System;
using System.Reflection;

internal abstract class GoTweenProperty
{
    private readonly string _name;
    private object _owner;
    private PropertyInfo _property;

    protected GoTweenProperty(string name)
    {
        _name = name;
    }

    internal void Start(object target)
    {
        _owner = target;
        _property = target.GetType().GetProperty(_name, BindingFlags.Public | BindingFlags.Instance);
        OnStart();
    }

    internal void Apply(float t)
    {
        Set(t);
    }

    protected object Value
    {
        get { return _property.GetValue(_owner); }
        set { _property.SetValue(_owner, value); }
    }

    protected abstract void OnStart();
    protected abstract void Set(float t);
}

/// <summary>
/// Moves a value from its start to the end value through blend, landing on the end exactly.
/// </summary>
internal class GoValueProperty<T> : GoTweenProperty
{
    private readonly T _end;
    private readonly Func<T, T, float, T> _blend;
    private T _start;

    internal GoValueProperty(string name, T endValue, Func<T, T, float, T> blend) : base(name)
    {
        _end = endValue;
        _blend = blend;
    }

    protected override void OnStart()
    {
        _start = (T)Value;
    }

    protected override void Set(float t)
    {
        Value = t >= 1f ? _end : _blend(_start, _end, t);
    }
}

internal class GoPathProperty : GoTweenProperty
{
    private readonly GoSpline _path;

    internal GoPathProperty(string name, GoSpline path) : base(name)
    {
        _path = path;
    }

    protected override void OnStart()
    {
    }

    protected override void Set(float t)
    {
        Value = _path.GetPoint(t);
    }
}
