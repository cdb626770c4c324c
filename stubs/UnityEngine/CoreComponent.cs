// Stand-in for the Unity engine's Component, Behaviour, MonoBehaviour and Camera.main (UnityEngine): what scripts see of their object, coroutines.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject
        {
            get { return _gameObject; }
        }

        public Transform transform
        {
            get { return _gameObject == null ? null : _gameObject._transform; }
        }

        internal override string GetNameInternal()
        {
            return _gameObject == null ? _name : _gameObject._name;
        }

        internal override void SetNameInternal(string value)
        {
            if (_gameObject == null)
            {
                base.SetNameInternal(value);
            }
            else
            {
                _gameObject.name = value;
            }
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public Camera camera
        {
            get { return GetComponent<Camera>(); }
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return _gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return _gameObject.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return _gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return _gameObject.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return _gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return _gameObject.GetComponentInParent<T>();
        }

        /// <summary>
        /// Only the name-only overload exists in this stub; Unity's Component also has overloads
        /// that take a value and SendMessageOptions.
        /// </summary>
        public void SendMessage(string methodName)
        {
            _gameObject.SendMessage(methodName);
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    EngineLoop.EnabledChanged(this);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _enableCalled;   // OnEnable ran and OnDisable has not yet
        internal bool _started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineLoop.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        // Runs this script's method of that name; StopCoroutine(methodName) stops it.
        public Coroutine StartCoroutine(string methodName, object value)
        {
            System.Reflection.MethodInfo m = EngineLoop.FindMethod(GetType(), methodName, value != null ? 1 : 0)
                ?? EngineLoop.FindMethod(GetType(), methodName, value != null ? 0 : 1);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name);
                return null;
            }
            object[] args = m.GetParameters().Length == 1 ? new[] { value } : null;
            return EngineLoop.StartCoroutine(this, (IEnumerator)m.Invoke(this, args), methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            EngineLoop.StopCoroutines(this, c => ReferenceEquals(c._routine, routine));
        }

        public void StopCoroutine(string methodName)
        {
            EngineLoop.StopCoroutines(this, c => c._methodName == methodName);
        }

        public void StopAllCoroutines()
        {
            EngineLoop.StopCoroutines(this, c => true);
        }
    }

    public partial class Camera : Behaviour
    {
        internal static readonly List<Camera> _cameras = new List<Camera>();

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera c in _cameras)
                {
                    if (c && c._enabled && c.gameObject.activeInHierarchy && c.gameObject.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get { return _cameras.FindAll(c => c && c._enabled && c.gameObject.activeInHierarchy).ToArray(); }
        }
    }
}
