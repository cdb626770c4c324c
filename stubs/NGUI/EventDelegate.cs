// Stand-in for NGUI's EventDelegate: a target component and a method name (or a plain callback), called by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;
    Callback mCallback;

    public EventDelegate() { }

    public EventDelegate(Callback call)
    {
        mCallback = call;
        if (call != null)
        {
            mTarget = call.Target as MonoBehaviour;
            mMethodName = call.Method.Name;
        }
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    public MonoBehaviour target
    {
        get { return mTarget; }
        set { mTarget = value; mCallback = null; }
    }

    public string methodName
    {
        get { return mMethodName; }
        set { mMethodName = value; mCallback = null; }
    }

    /// <summary>Calls the callback, or the named method (public or not, no arguments) on the target.
    /// An empty delegate does nothing and returns false.</summary>
    public bool Execute()
    {
        if (mCallback != null)
        {
            mCallback();
            return true;
        }
        if (mTarget == null || string.IsNullOrEmpty(mMethodName))
        {
            return false;
        }
        MethodInfo method = FindMethod(mTarget.GetType(), mMethodName);
        if (method == null)
        {
            Debug.LogError("EventDelegate: " + mTarget.GetType().Name + " has no method " + mMethodName + "()");
            return false;
        }
        try
        {
            method.Invoke(method.IsStatic ? null : mTarget, null);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        return true;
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

    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return null;
        list.Clear();
        return Add(list, callback);
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return null;
        EventDelegate del = new EventDelegate(callback);
        list.Add(del);
        return del;
    }
}
