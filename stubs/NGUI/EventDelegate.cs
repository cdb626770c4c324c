// Stand-in for NGUI's EventDelegate: a target component and a method name, called by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    [SerializeField] MonoBehaviour _target;
    [SerializeField] string _methodName;

    public EventDelegate() { }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        _target = target;
        _methodName = methodName;
    }

    /// <summary>Calls the named method (public or not, no arguments) on the target.
    /// An empty delegate does nothing.</summary>
    public void Execute()
    {
        if (_target == null || string.IsNullOrEmpty(_methodName))
        {
            return;
        }
        MethodInfo method = FindMethod(_target.GetType(), _methodName);
        if (method == null)
        {
            Debug.LogError("EventDelegate: " + _target.GetType().Name + " has no method " + _methodName + "()");
            return;
        }
        try
        {
            method.Invoke(method.IsStatic ? null : _target, null);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
    }

    static MethodInfo FindMethod(Type type, string name)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public |
            BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = type; t != null; t = t.BaseType)
        {
            MethodInfo method = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
            if (method != null) return method;
        }
        return null;
    }

    /// <summary>Runs every delegate of the list; a snapshot is used, so the list may change meanwhile.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate del in list.ToArray())
        {
            if (del != null) del.Execute();
        }
    }
}
