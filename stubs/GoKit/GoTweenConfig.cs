// Stand-in for the tween library's GoTweenConfig: a fluent list of the properties a tween moves
// and its completion callback.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoTweenConfig
{
    internal readonly List<GoTweenProperty> properties = new List<GoTweenProperty>();
    internal Action<AbstractGoTween> onCompleteHandler;

    public GoTweenConfig position(Vector3 endValue, bool isRelative = false)
    {
        properties.Add(new GoVector3Property("position", endValue, isRelative));
        return this;
    }

    public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false)
    {
        properties.Add(new GoVector3Property("localPosition", endValue, isRelative));
        return this;
    }

    public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
    {
        properties.Add(new GoVector3Property("localScale", endValue, isRelative));
        return this;
    }

    public GoTweenConfig localRotation(Quaternion endValue, bool isRelative = false)
    {
        properties.Add(new GoQuaternionProperty("localRotation", endValue, isRelative));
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
}
