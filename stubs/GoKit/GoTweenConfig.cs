// Stand-in for the tween library's GoTweenConfig: a fluent list of the properties a tween moves
// and its completion callback.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoTweenConfig
{
    internal readonly List<GoTweenProperty> properties = new List<GoTweenProperty>();
    internal Action<AbstractGoTween> onCompleteHandler;

    /// <summary>
    /// isRelative is ignored here, while GoKit treats true as an offset from the start value.
    /// </summary>
    public GoTweenConfig position(Vector3 endValue, bool isRelative = false)
    {
        return Move("position", endValue);
    }

    public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false)
    {
        return Move("localPosition", endValue);
    }

    public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
    {
        return Move("localScale", endValue);
    }

    public GoTweenConfig localRotation(Quaternion endValue, bool isRelative = false)
    {
        properties.Add(new GoValueProperty<Quaternion>("localRotation", endValue, Quaternion.Slerp));
        return this;
    }

    /// <summary>Moves the world position along the spline's points.</summary>
    public GoTweenConfig positionPath(GoSpline path)
    {
        properties.Add(new GoPathProperty("position", path));
        return this;
    }

    public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete)
    {
        onCompleteHandler = onComplete;
        return this;
    }

    private GoTweenConfig Move(string name, Vector3 endValue)
    {
        properties.Add(new GoValueProperty<Vector3>(name, endValue, Vector3.Lerp));
        return this;
    }
}
