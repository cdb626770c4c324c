// Stand-in for the Unity engine's object copying (UnityEngine): Instantiate's deep copy of an object tree with serialized fields re-pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly object Skip = new object();
        private static readonly Assembly EngineAssembly = typeof(Object).Assembly;
        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original is Component comp ? comp.gameObject : original as GameObject;
            if (source == null)
            {
                Object copy = original.CloneShallow();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyTree(source, map);
            root._name = source._name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map)
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, pair.Value, c.GetType(), map, 0);
                    if (c is Behaviour b)
                    {
                        ((Behaviour)pair.Value)._enabled = b._enabled;
                    }
                }
            }

            // A root copy: the original's place in the world, or the one given.
            root._transform.localPosition = position ?? source._transform.position;
            root._transform.localRotation = rotation ?? source._transform.rotation;
            // Scripts wake only now that every field is in place.
            root.SetActive(source._activeSelf);
            return (Object)map[original];
        }

        // New objects with the same components, built inactive so that no script runs yet.
        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source._name);
            copy._activeSelf = false;
            copy._inHierarchy = false;
            copy.tag = source.tag;
            copy.layer = source.layer;
            map[source] = copy;
            map[source._transform] = copy._transform;
            copy._transform.localPosition = source._transform.localPosition;
            copy._transform.localRotation = source._transform.localRotation;
            copy._transform.localScale = source._transform.localScale;
            foreach (Component c in source._components)
            {
                if (c is Transform || c._destroyed)
                {
                    continue;
                }
                Component cc = (Component)Create(c.GetType());
                copy.AttachComponent(cc);
                map[c] = cc;
            }
            foreach (Transform child in source._transform._children)
            {
                if (child._gameObject._destroyed)
                {
                    continue;
                }
                GameObject cc = CopyTree(child._gameObject, map);
                cc._transform._parent = copy._transform;
                copy._transform._children.Add(cc._transform);
                cc._activeSelf = child._gameObject._activeSelf;
            }
            return copy;
        }

        private static object Create(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        // Components (the engine's and the game's): public and [SerializeField] fields. Plain data
        // classes of the engine (not objects): all their fields.
        private static FieldInfo[] FieldsOf(Type type)
        {
            if (_fields.TryGetValue(type, out FieldInfo[] found))
            {
                return found;
            }
            bool all = type.Assembly == EngineAssembly && !typeof(Object).IsAssignableFrom(type);
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    // A readonly field marked [SerializeField] is still copied here, unlike Unity,
                    // which never serializes readonly fields and so leaves them at the new
                    // object's own value.
                    if (all || (f.IsPublic && !f.IsInitOnly) || f.IsDefined(typeof(SerializeField), false))
                    {
                        list.Add(f);
                    }
                }
            }
            found = list.ToArray();
            _fields[type] = found;
            return found;
        }

        private static void CopyFields(object source, object target, Type type, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in FieldsOf(type))
            {
                object value = CopyValue(f.GetValue(source), map, depth);
                if (!ReferenceEquals(value, Skip))
                {
                    f.SetValue(target, value);
                }
            }
        }

        private static bool IsOwnType(Type t)
        {
            string n = t.Assembly.GetName().Name;
            return !(n.StartsWith("System") || n == "mscorlib" || n == "netstandard");
        }

        // Engine objects: the copy inside the tree, else the same one. Lists, arrays and the game's
        // [Serializable] classes are copied; other framework classes keep the new object's own value.
        private static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            // A null list, array or [Serializable] class value stays null in this stub's copy,
            // while Unity's serializer keeps no null for these in plain serialized fields, so its
            // copy gets an empty list or array or a new instance.
            if (value == null)
            {
                return null;
            }
            if (value is Object uo)
            {
                return map.TryGetValue(uo, out object mapped) ? mapped : uo;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal)
            {
                return value;
            }
            if (depth > 8)
            {
                return Skip;
            }
            if (type.IsValueType)
            {
                if (!IsOwnType(type) || type.Namespace == "UnityEngine")
                {
                    return value;
                }
                object boxed = value;
                CopyFields(value, boxed, type, map, depth + 1);
                return boxed;
            }
            if (value is Array array)
            {
                // A multidimensional array is copied here as a shallow clone, whereas Unity does
                // not serialize such arrays, so in its copy the field keeps the new object's own
                // value.
                if (array.Rank != 1)
                {
                    return array.Clone();
                }
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object v = CopyValue(array.GetValue(i), map, depth + 1);
                    copy.SetValue(ReferenceEquals(v, Skip) ? null : v, i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    object v = CopyValue(item, map, depth + 1);
                    copy.Add(ReferenceEquals(v, Skip) ? null : v);
                }
                return copy;
            }
            if (IsOwnType(type) && (type.Assembly == EngineAssembly || type.IsDefined(typeof(SerializableAttribute), false)))
            {
                object copy = Create(type);
                CopyFields(value, copy, type, map, depth + 1);
                return copy;
            }
            return Skip;
        }
    }
}
