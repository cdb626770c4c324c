// Stand-in for the Unity engine's player loop (UnityEngine): lifecycle messages, frames, destruction; driven by the host through EngineLoop.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // The host's handle on the engine: one Step per frame, Reset between runs.
    public static partial class EngineLoop
    {
        private static readonly List<GameObject> _gameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<Object, double>> _pendingDestroy = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
        private static bool _beforeEndOfFrame;

        // Every exception thrown by a script during a message or coroutine (also written to the log).
        public static readonly List<Exception> Errors = new List<Exception>();

        // One frame: Start for scripts not started yet, Update, coroutines waiting for the next frame
        // (null, WaitForSeconds, WWW), LateUpdate, coroutines waiting for WaitForEndOfFrame, then the
        // objects given to Destroy are destroyed and the input of the frame is cleared.
        public static void Step(float deltaTime)
        {
            // Game time moves only by the step the host passes in; the real clock plays no part,
            // unlike Unity, which measures each frame.
            Time.Advance(deltaTime);
            _beforeEndOfFrame = true;
            try
            {
                // Only Start, Update, LateUpdate and coroutines run here; unlike Unity, this loop
                // never sends FixedUpdate, OnGUI or any rendering message, so scripts that need
                // them never get those calls.
                RunStarts();
                foreach (MonoBehaviour mb in _behaviours.ToArray())
                {
                    if (mb._started && mb._enableCalled && !mb._destroyed)
                    {
                        Call(mb, "Update", null);
                    }
                }
                RunCoroutines(false);
                foreach (MonoBehaviour mb in _behaviours.ToArray())
                {
                    if (mb._started && mb._enableCalled && !mb._destroyed)
                    {
                        Call(mb, "LateUpdate", null);
                    }
                }
            }
            finally
            {
                _beforeEndOfFrame = false;
            }
            // Nothing is rendered, so coroutines waiting for WaitForEndOfFrame resume right after
            // LateUpdate, where Unity resumes them after the frame has been drawn.
            RunCoroutines(true);
            RunDestroys();
            Compact();
            // Key and touch state lasts one Step: a key that should stay held must be set again
            // before each Step, whereas in Unity GetKey stays true for as long as the key is down.
            Input.EndFrame();
        }

        // Destroys every object (scripts get OnDisable/OnDestroy) and clears the engine's statics.
        public static void Reset()
        {
            foreach (GameObject go in GetRootObjects())
            {
                DestroyNow(go);
            }
            _gameObjects.Clear();
            _behaviours.Clear();
            _coroutines.Clear();
            _pendingDestroy.Clear();
            Camera._cameras.Clear();
            Errors.Clear();
            _beforeEndOfFrame = false;
            Time.Reset();
            Input.EndFrame();
            Application.Reset();
            Resources.UnloadUnusedAssets();
        }

        public static void SendApplicationFocus(bool hasFocus)
        {
            Broadcast("OnApplicationFocus", hasFocus);
        }

        public static GameObject[] GetRootObjects()
        {
            return Array.FindAll(LiveGameObjects(), go => go._transform._parent == null);
        }

        internal static GameObject[] LiveGameObjects()
        {
            return _gameObjects.FindAll(go => !go._destroyed).ToArray();
        }

        internal static void Register(GameObject go)
        {
            _gameObjects.Add(go);
        }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                _behaviours.Add(mb);
            }
            if (c is Camera cam)
            {
                Camera._cameras.Add(cam);
            }
        }

        internal static void Broadcast(string message, object arg)
        {
            foreach (MonoBehaviour mb in _behaviours.ToArray())
            {
                if (!mb._destroyed && mb._awoken && mb._gameObject._inHierarchy)
                {
                    Call(mb, message, arg);
                }
            }
        }

        internal static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in _behaviours.ToArray())
                {
                    if (!mb._started && mb._enableCalled && !mb._destroyed)
                    {
                        mb._started = true;
                        any = true;
                        if (Call(mb, "Start", null) is System.Collections.IEnumerator routine)
                        {
                            StartCoroutine(mb, routine, null);
                        }
                    }
                }
                if (!any)
                {
                    return;
                }
            }
        }

        // --- activation ---

        internal static void RefreshActive(GameObject go)
        {
            if (go == null || go._destroyed)
            {
                return;
            }
            bool now = go.activeInHierarchy;
            if (now == go._inHierarchy)
            {
                return;
            }
            go._inHierarchy = now;
            foreach (Component c in go._components.ToArray())
            {
                if (go._inHierarchy != now)
                {
                    return;     // a script changed it again; that call has done the rest
                }
                if (now)
                {
                    Activate(c);
                }
                else
                {
                    Deactivate(c);
                }
            }
            foreach (Transform child in go._transform._children.ToArray())
            {
                RefreshActive(child._gameObject);
            }
        }

        // Awake the first time the object is active in the hierarchy, then OnEnable if enabled.
        internal static void Activate(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb._destroyed)
            {
                return;
            }
            if (!mb._awoken)
            {
                mb._awoken = true;
                Call(mb, "Awake", null);
            }
            if (mb._enabled && !mb._enableCalled && !mb._destroyed && mb._gameObject._inHierarchy)
            {
                mb._enableCalled = true;
                Call(mb, "OnEnable", null);
            }
        }

        // OnDisable if OnEnable ran; the script's coroutines stop with its object.
        private static void Deactivate(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb._destroyed)
            {
                return;
            }
            StopCoroutines(mb, co => true);
            if (mb._enableCalled)
            {
                mb._enableCalled = false;
                Call(mb, "OnDisable", null);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || mb._destroyed || mb._gameObject == null)
            {
                return;
            }
            if (mb._enabled && mb._awoken && !mb._enableCalled && mb._gameObject._inHierarchy)
            {
                mb._enableCalled = true;
                Call(mb, "OnEnable", null);
            }
            else if (!mb._enabled && mb._enableCalled)
            {
                mb._enableCalled = false;
                Call(mb, "OnDisable", null);
            }
        }

        // --- destruction ---

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            _pendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time._time + Math.Max(0f, delay)));
        }

        private static void RunDestroys()
        {
            KeyValuePair<Object, double>[] due = _pendingDestroy.FindAll(p => p.Value <= Time._time + 1e-6).ToArray();
            _pendingDestroy.RemoveAll(p => p.Value <= Time._time + 1e-6);
            foreach (KeyValuePair<Object, double> p in due)
            {
                DestroyNow(p.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj._destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted; destroy the game object instead.");
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
            }
            else
            {
                obj._destroyed = true;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go._destroyed)
            {
                return;
            }
            foreach (Component c in go._components.ToArray())
            {
                if (!(c is Transform))
                {
                    DestroyComponent(c);
                }
            }
            foreach (Transform child in go._transform._children.ToArray())
            {
                DestroyGameObject(child._gameObject);
            }
            go._transform.DetachFromParent();
            go._transform._destroyed = true;
            go._destroyed = true;
            go._inHierarchy = false;
        }

        private static void DestroyComponent(Component c)
        {
            if (c._destroyed)
            {
                return;
            }
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, co => true);
                if (mb._enableCalled)
                {
                    mb._enableCalled = false;
                    Call(mb, "OnDisable", null);
                }
                if (mb._awoken)
                {
                    Call(mb, "OnDestroy", null);
                }
            }
            c._destroyed = true;
            c._gameObject?._components.Remove(c);
            if (c is Camera cam)
            {
                Camera._cameras.Remove(cam);
            }
        }

        private static void Compact()
        {
            _gameObjects.RemoveAll(go => go._destroyed);
            _behaviours.RemoveAll(mb => mb._destroyed);
            _coroutines.RemoveAll(co => co._done);
        }

        // --- messages ---

        // A method of the script's class or its bases, public or not, with that many parameters.
        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            string key = type.AssemblyQualifiedName + "|" + name + "|" + parameterCount;
            if (_methods.TryGetValue(key, out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == parameterCount && !m.ContainsGenericParameters)
                    {
                        found = m;
                        break;
                    }
                }
            }
            _methods[key] = found;
            return found;
        }

        // Calls the message on the script if it has it; exceptions are logged, as the engine does.
        internal static object Call(MonoBehaviour mb, string message, object arg)
        {
            MethodInfo m = FindMethod(mb.GetType(), message, arg == null ? 0 : 1);
            return m == null ? null : Invoke(mb, m, arg);
        }

        private static object Invoke(MonoBehaviour mb, MethodInfo m, object arg)
        {
            try
            {
                ParameterInfo[] ps = m.GetParameters();
                object[] args = null;
                if (ps.Length == 1)
                {
                    Type pt = ps[0].ParameterType;
                    if (arg != null && !pt.IsInstanceOfType(arg) && arg is IConvertible)
                    {
                        // An enum parameter takes the event's number or name.
                        arg = pt.IsEnum ? Enum.Parse(pt, arg.ToString()) : Convert.ChangeType(arg, Nullable.GetUnderlyingType(pt) ?? pt);
                    }
                    args = new[] { arg };
                }
                return m.Invoke(mb, args);
            }
            catch (Exception e)
            {
                Report(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
                return null;
            }
        }

        internal static void Report(Exception e)
        {
            Errors.Add(e);
            Debug.LogException(e);
        }

        // SendMessage: every script on the object with such a method, enabled or not.
        internal static bool Deliver(GameObject go, string methodName, object value)
        {
            bool received = false;
            foreach (Component c in go._components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb._destroyed)
                {
                    continue;
                }
                MethodInfo one = FindMethod(mb.GetType(), methodName, 1);
                MethodInfo none = FindMethod(mb.GetType(), methodName, 0);
                MethodInfo m = value != null ? (one ?? none) : (none ?? one);
                if (m != null)
                {
                    received = true;
                    Invoke(mb, m, m.GetParameters().Length == 1 ? value : null);
                }
            }
            return received;
        }
    }
}
