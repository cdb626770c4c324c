// Stand-in for the Unity engine's script attributes (UnityEngine): markers read by the stand-in's Instantiate and AddComponent.
using System;

namespace UnityEngine
{
    // A non-public field that Instantiate copies like a public one.
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    // An editor-only marker; the field is still copied.
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    // AddComponent adds the named component first when it is missing.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }
}
