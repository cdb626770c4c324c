// Stand-in for the tween library's property tweens: each sets one named property (or field) of the
// target by reflection; a component without that member has it set on its transform.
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

internal class GoVector3Property : GoTweenProperty
{
    private readonly Vector3 _endValue;
    private readonly bool _isRelative;
    private Vector3 _start;
    private Vector3 _end;

    internal GoVector3Property(string name, Vector3 endValue, bool isRelative) : base(name)
    {
        _endValue = endValue;
        _isRelative = isRelative;
    }

    protected override void OnStart()
    {
        _start = (Vector3)Value;
        _end = _isRelative ? _start + _endValue : _endValue;
    }

    protected override void Set(float t)
    {
        Value = _start + (_end - _start) * t;
    }
}

internal class GoQuaternionProperty : GoTweenProperty
{
    private readonly Quaternion _endValue;
    private readonly bool _isRelative;
    private Quaternion _start;
    private Quaternion _end;

    internal GoQuaternionProperty(string name, Quaternion endValue, bool isRelative) : base(name)
    {
        _endValue = endValue;
        _isRelative = isRelative;
    }

    protected override void OnStart()
    {
        _start = (Quaternion)Value;
        _end = _isRelative ? _start * _endValue : _endValue;
    }

    protected override void Set(float t)
    {
        Value = t >= 1f ? _end : Slerp(_start, _end, t);
    }

    /// <summary>Spherical interpolation along the shorter arc.</summary>
    private static Quaternion Slerp(Quaternion a, Quaternion b, float t)
    {
        float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        float sign = 1f;
        if (dot < 0f)
        {
            dot = -dot;
            sign = -1f;
        }
        float wa = 1f - t;
        float wb = t;
        if (dot < 0.9995f)
        {
            double angle = System.Math.Acos(dot);
            double sin = System.Math.Sin(angle);
            wa = (float)(System.Math.Sin((1f - t) * angle) / sin);
            wb = (float)(System.Math.Sin(t * angle) / sin);
        }
        wb *= sign;
        float x = wa * a.x + wb * b.x;
        float y = wa * a.y + wb * b.y;
        float z = wa * a.z + wb * b.z;
        float w = wa * a.w + wb * b.w;
        float length = (float)System.Math.Sqrt(x * x + y * y + z * z + w * w);
        return new Quaternion(x / length, y / length, z / length, w / length);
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
