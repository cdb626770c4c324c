// Stand-in for the tween library's property tweens: each sets one named property (or field) of the
// target by reflection; a component without that member has it set on its transform.
using System;
using System.Reflection;
using UnityEngine;

internal abstract class GoTweenProperty
{
    private readonly string _name;
    private object _owner;
    private PropertyInfo _property;
    private FieldInfo _field;

    protected GoTweenProperty(string name)
    {
        _name = name;
    }

    internal void Start(object target)
    {
        _owner = target;
        if (!Bind() && target is Component component)
        {
            _owner = component.transform;
            Bind();
        }
        if (_property != null || _field != null)
        {
            OnStart();
        }
    }

    internal void Apply(float t)
    {
        if (_property != null || _field != null)
        {
            Set(t);
        }
    }

    private bool Bind()
    {
        const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
        _property = _owner.GetType().GetProperty(_name, flags);
        _field = _property == null ? _owner.GetType().GetField(_name, flags) : null;
        return _property != null || _field != null;
    }

    protected object Value
    {
        get { return _property != null ? _property.GetValue(_owner) : _field.GetValue(_owner); }
        set
        {
            if (_property != null) _property.SetValue(_owner, value);
            else _field.SetValue(_owner, value);
        }
    }

    protected abstract void OnStart();
    protected abstract void Set(float t);
}

/// <summary>
/// Moves a value from its start to the end value (or, relative, to the start combined with it)
/// through blend, landing on the end exactly.
/// </summary>
internal class GoValueProperty<T> : GoTweenProperty
{
    private readonly T _endValue;
    private readonly bool _isRelative;
    private readonly Func<T, T, T> _combine;
    private readonly Func<T, T, float, T> _blend;
    private T _start;
    private T _end;

    internal GoValueProperty(string name, T endValue, bool isRelative, Func<T, T, T> combine, Func<T, T, float, T> blend) : base(name)
    {
        _endValue = endValue;
        _isRelative = isRelative;
        _combine = combine;
        _blend = blend;
    }

    protected override void OnStart()
    {
        _start = (T)Value;
        _end = _isRelative ? _combine(_start, _endValue) : _endValue;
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
