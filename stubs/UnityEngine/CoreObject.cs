// Stand-in for the Unity engine's Object (UnityEngine): names, destroyed-object null semantics, Destroy and Instantiate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextInstanceId;

        internal bool _destroyed;
        internal string _name = "";
        private int _instanceId = ++_nextInstanceId;

        public string name
        {
            get { return GetNameInternal(); }
            set { SetNameInternal(value); }
        }

        internal virtual string GetNameInternal()
        {
            return _name;
        }

        internal virtual void SetNameInternal(string value)
        {
            _name = value ?? "";
        }

        public override string ToString()
        {
            return (this ? name : "null") + " (" + GetType().FullName + ")";
        }

        public override int GetHashCode()
        {
            return _instanceId;
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object))
            {
                return false;
            }
            return Compare(this, o);
        }

        // Unity's rule: a destroyed object equals null; two references to one object are equal.
        private static bool Compare(Object a, Object b)
        {
            bool aNull = (object)a == null || a._destroyed;
            bool bNull = (object)b == null || b._destroyed;
            if ((object)a == null || (object)b == null)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object a, Object b)
        {
            return Compare(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !Compare(a, b);
        }

        public static implicit operator bool(Object exists)
        {
            return !Compare(exists, null);
        }

        // Destroyed at the end of the current frame (or after t seconds of game time).
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj)
            {
                EngineLoop.ScheduleDestroy(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj)
            {
                EngineLoop.DestroyNow(obj);
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, position, rotation);
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
        }

        // Active objects and their components, in order of creation.
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> result = new List<Object>();
            foreach (GameObject go in EngineLoop.LiveGameObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    result.Add(go);
                }
                foreach (Component c in go._components)
                {
                    if (!c._destroyed && type.IsInstanceOfType(c))
                    {
                        result.Add(c);
                    }
                }
            }
            return result.ToArray();
        }

        internal Object CloneShallow()
        {
            Object copy = (Object)MemberwiseClone();
            copy._destroyed = false;
            copy._instanceId = ++_nextInstanceId;
            return copy;
        }
    }
}
