// Stand-in for UnityEngine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour, ScriptableObject and the serialization attributes. Lifecycle work lives in Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string _name = "";

        public virtual string name { get => _name; set => _name = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        public static T Instantiate<T>(T original) where T : Object => Engine.Instantiate(original, null, null, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            Engine.Instantiate(original, parent, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Engine.Instantiate(original, null, position, rotation);

        public static void Destroy(Object obj, float t = 0) => Engine.Destroy(obj, t);

        public static void DontDestroyOnLoad(Object target) => Engine.KeepAlive(target);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type) => Engine.FindObjectOfType(type);

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.allObjects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();

        public static void print(object message) => Debug.Log(message);

        /// <summary>
        /// Gives the short type name; Unity prints the full name with its namespace, as in "Main
        /// Camera (UnityEngine.Camera)".
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform _transform;
        internal bool live, kept, pendingDestroy;
        internal bool _active = true;
        internal long order;

        /// <summary>
        /// Any string is accepted as a tag in this stub; Unity throws when a tag that is not
        /// defined in the project is set.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            live = !Engine.buildingPrefab;
            order = Engine.NextOrder();
            _transform = new Transform();
            _transform._go = this;
            components.Add(_transform);
            if (live) Engine.allObjects.Add(this);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && (_transform._parent == null || _transform._parent._go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_active == value) return;
            bool before = activeInHierarchy;
            _active = value;
            Engine.ActiveChanged(this, before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type) => Engine.AddComponent(this, type);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);

        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, found, includeInactive);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.GetComponents<T>());
            foreach (var child in go._transform.children.ToList()) Collect(child._go, found, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = _transform; t != null; t = t._parent)
            {
                var c = t._go.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        /// <summary>
        /// A tag that no object carries, defined or not, gives null in this stub; Unity throws for
        /// a tag that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) =>
            Engine.allObjects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy && !g.destroyed);

        public void SendMessage(string methodName, object value = null)
        {
            foreach (var c in components.ToList())
                if (c is MonoBehaviour) Engine.Send(c, methodName, value == null ? Array.Empty<object>() : new[] { value });
        }
    }

    public class Component : Object
    {
        internal GameObject _go;
        internal bool awoken, started, enabledNotified;
        public GameObject gameObject => _go;
        public Transform transform => _go._transform;
        public string tag { get => _go.tag; set => _go.tag = value; }
        public override string name { get => _go.name; set => _go.name = value; }
        public T GetComponent<T>() => _go.GetComponent<T>();
        public Component GetComponent(Type type) => _go.GetComponent(type);
        public T[] GetComponents<T>() => _go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => _go.GetComponentInParent<T>();
        public void SendMessage(string methodName, object value = null) => _go.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => _enabled && _go.activeInHierarchy;
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal object waitFor;
        internal float waitUntil;
        internal long yieldFrame;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutine(this, c => c.routine == routine && routine != null);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(this, c => c == routine);
        public void StopAllCoroutines() => Engine.StopCoroutine(this, c => true);
        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
        public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.owner == this);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var so = Activator.CreateInstance<T>();
            // Unity leaves the name of a new ScriptableObject empty; this stub sets it to the type
            // name.
            so.name = typeof(T).Name;
            Engine.FillSerializedDefaults(so);
            Engine.Send(so, "Awake");
            Engine.Send(so, "OnEnable");
            return so;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute { }
}
