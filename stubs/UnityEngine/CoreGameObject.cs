// Stand-in for the Unity engine's GameObject (UnityEngine): components, activation, tags, messages and lookup by name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PrimitiveType
    {
        /// <summary>
        /// Only Quad is defined in this stub; Unity's enum also has Sphere, Capsule, Cylinder, Cube
        /// and Plane.
        /// </summary>
        Quad = 5,
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1,
    }

    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal readonly Transform _transform;
        internal bool _activeSelf = true;
        internal bool _inHierarchy;       // the activation state the components were last told about
        private string _tag = "Untagged";

        /// <summary>
        /// A plain field here that takes any int, while Unity's layer is a property limited to 0 to
        /// 31 and reports an error for other values.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            _name = name ?? "";
            _transform = new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            EngineLoop.Register(this);
            _inHierarchy = true;
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return _tag; }
            // Any string is accepted here (null becomes "Untagged"), while Unity throws when the
            // tag is not defined in the project's tag list.
            set { _tag = value ?? "Untagged"; }
        }

        public bool CompareTag(string tag)
        {
            return _tag == tag;
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (_destroyed || !_activeSelf)
                {
                    return false;
                }
                Transform p = _transform._parent;
                return p == null || p._gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (_destroyed || _activeSelf == value)
            {
                return;
            }
            _activeSelf = value;
            EngineLoop.RefreshActive(this);
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (_destroyed)
            {
                return null;
            }
            if (componentType == typeof(Transform))
            {
                return _transform;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (req.m_Type0 != componentType && GetComponent(req.m_Type0) == null)
                {
                    AddComponent(req.m_Type0);
                }
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(c);
            if (_inHierarchy)
            {
                EngineLoop.Activate(c);
            }
            return c;
        }

        internal void AttachComponent(Component c)
        {
            c._gameObject = this;
            _components.Add(c);
            EngineLoop.Register(c);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (!c._destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            Collect(this, typeof(T), false, true, false, result);
            return result.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            List<Component> result = new List<Component>();
            Collect(this, type, true, includeInactive, true, result);
            return result.Count > 0 ? result[0] : null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            Collect(this, typeof(T), true, includeInactive, false, result);
            return result.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T));
        }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = _transform; t != null; t = t._parent)
            {
                if (t._gameObject.activeInHierarchy)
                {
                    Component c = t._gameObject.GetComponent(type);
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        // Depth first, the object itself first; without includeInactive only objects active through their parents count.
        private static bool Collect<T>(GameObject go, Type type, bool children, bool includeInactive, bool firstOnly, List<T> result)
        {
            if (go._destroyed)
            {
                return false;
            }
            if (includeInactive || go.activeInHierarchy)
            {
                foreach (Component c in go._components)
                {
                    if (!c._destroyed && type.IsInstanceOfType(c))
                    {
                        result.Add((T)(object)c);
                        if (firstOnly)
                        {
                            return true;
                        }
                    }
                }
            }
            if (children)
            {
                foreach (Transform child in go._transform._children.ToArray())
                {
                    if (Collect(child._gameObject, type, true, includeInactive, firstOnly, result))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        // Calls every method of that name on the object's scripts (an inactive object gets nothing).
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = activeInHierarchy && EngineLoop.Deliver(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver && activeInHierarchy)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name + "!");
            }
        }

        // An active object by name, or by path ("a/b/c"; a leading "/" starts at a root).
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            bool fromRoot = name.StartsWith("/");
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject go in EngineLoop.LiveGameObjects())
            {
                if (go.name != parts[0] || !go.activeInHierarchy || (fromRoot && go._transform._parent != null))
                {
                    continue;
                }
                Transform t = go._transform;
                for (int i = 1; i < parts.Length && t != null; i++)
                {
                    t = t.Find(parts[i]);
                    if (t != null && !t._gameObject.activeInHierarchy)
                    {
                        t = null;
                    }
                }
                if (t != null)
                {
                    return t._gameObject;
                }
            }
            return null;
        }

        // A mesh object with a filter, a renderer and a collider; the quad is 1x1 facing -Z.
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            Mesh mesh = go.AddComponent<MeshFilter>().mesh;
            mesh.name = type.ToString();
            if (type == PrimitiveType.Quad)
            {
                mesh.vertices = new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 0f) };
                mesh.uv = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
                mesh.normals = new[] { -Vector3.forward, -Vector3.forward, -Vector3.forward, -Vector3.forward };
                mesh.triangles = new[] { 0, 3, 1, 3, 0, 2 };
            }
            go.AddComponent<MeshRenderer>();
            go.AddComponent<MeshCollider>();
            return go;
        }
    }
}
