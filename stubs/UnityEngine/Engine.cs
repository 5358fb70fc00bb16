// Stand-in for the Unity player loop: object lifecycle and messages, Instantiate's copying,
// coroutines, Invoke, the frame order, scene loading and the asset registry. The host drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every frame advances time by exactly a sixtieth of a second, whereas Unity's deltaTime
        /// follows the real frame rate.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        internal static bool buildingPrefab, deferAwake;
        internal static readonly List<GameObject> allObjects = new List<GameObject>();
        internal static readonly List<Component> pendingStarts = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<string, (int index, Action build)> scenes = new Dictionary<string, (int, Action)>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
        static long orderCounter;
        static string pendingScene;

        public static long frame { get; private set; }
        public static string sceneName { get; private set; } = "";
        internal static int sceneIndex;

        /// <summary>Exceptions thrown by scripts, logged and counted as Unity's console would show them.</summary>
        public static int exceptionCount;

        internal static long NextOrder() => ++orderCounter;

        public sealed class InvokeEntry
        {
            internal MonoBehaviour owner;
            internal string method;
            internal float time, repeat;
        }

        // ---------------------------------------------------------------- host side

        /// <summary>Destroys every object and clears all engine state, as a fresh player start.</summary>
        public static void Reset()
        {
            foreach (var go in allObjects.ToList()) DestroyNow(go, false);
            allObjects.Clear();
            pendingStarts.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            scenes.Clear();
            assets.Clear();
            Resources.cache.Clear();
            AssetBundle.loaded.Clear();
            Physics2D.contacts.Clear();
            GUI.labels.Clear();
            Input.Reset();
            Time.Reset();
            AudioListener.volume = 1;
            Advertisements.Advertisement.simulatedResult = Enum.TryParse(Environment.GetEnvironmentVariable("ADS_RESULT"), out Advertisements.ShowResult result) ? result : Advertisements.ShowResult.Finished;
            PlayerPrefs.Load();
            pendingScene = null;
            sceneName = "";
            frame = 0;
            exceptionCount = 0;
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = (scenes.Count, build);

        public static void RegisterAsset(string path, Object asset) => assets[path] = asset;

        /// <summary>Builds an object that stays out of the world (a prefab or asset) until instantiated.</summary>
        public static T Prefab<T>(Func<T> build)
        {
            bool before = buildingPrefab;
            buildingPrefab = true;
            try
            {
                return build();
            }
            finally
            {
                buildingPrefab = before;
            }
        }

        public static void LoadScene(string name)
        {
            pendingScene = null;
            bool first = sceneName == "";
            foreach (var go in allObjects.Where(g => g._transform._parent == null && !g.kept).ToList()) DestroyNow(go, true);
            // A name that was never registered throws KeyNotFoundException here, while Unity logs
            // an error and loads nothing.
            var scene = scenes[name];
            sceneName = name;
            sceneIndex = scene.index;
            var before = new HashSet<GameObject>(allObjects);
            deferAwake = true;
            try
            {
                scene.build();
            }
            finally
            {
                deferAwake = false;
            }
            foreach (var go in allObjects.Where(g => !before.Contains(g) && g._transform._parent == null).ToList()) Activate(go);
            ProcessDestroys();
            if (!first)
                foreach (var c in Object.FindObjectsOfType<MonoBehaviour>().Where(c => c.awoken))
                    Send(c, "OnLevelWasLoaded", scene.index);
        }

        internal static void RequestScene(string name) => pendingScene = name;

        public static IEnumerable<GameObject> LiveObjects => allObjects.Where(g => !g.destroyed);

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>One frame: starts, physics, Update, coroutines and Invokes, OnGUI, end of frame,
        /// destroys, then a pending scene load.</summary>
        public static void Step()
        {
            frame++;
            Time.Advance(FrameTime);
            Input.NextFrame();
            Loader.Settle();
            ProcessStarts();
            // Physics advances once per frame by the frame's deltaTime, not on a fixed timestep
            // that Unity may run several times, or not at all, in one frame.
            Physics2D.Step(Time.deltaTime);
            AudioSource.StepAll(Time.deltaTime);
            // Update is the only per-frame message this loop sends before OnGUI; LateUpdate, which
            // Unity sends after every Update, is not called here.
            foreach (var c in Object.FindObjectsOfType<MonoBehaviour>())
                if (c.started && c.isActiveAndEnabled && !c.destroyed && !c._go.pendingDestroy) Send(c, "Update");
            RunCoroutines(false);
            RunInvokes();
            GUI.labels.Clear();
            // OnGUI runs once per frame here, while Unity calls it at least twice a frame, for a
            // layout pass and a repaint pass, and again for input events.
            foreach (var c in Object.FindObjectsOfType<MonoBehaviour>())
                if (c.started && c.isActiveAndEnabled && !c.destroyed) Send(c, "OnGUI");
            RunCoroutines(true);
            ProcessDestroys();
            if (pendingScene != null) LoadScene(pendingScene);
        }

        // ---------------------------------------------------------------- messages

        /// <summary>Calls a message method by name (private and inherited ones too), as Unity does.</summary>
        public static object Send(object target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name, args.Length);
            if (m == null && args.Length > 0) m = FindMethod(target.GetType(), name, 0);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
                return null;
            }
        }

        public static void LogException(Exception e)
        {
            exceptionCount++;
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (methodCache.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
                if (found != null) break;
            }
            methodCache[key] = found;
            return found;
        }

        // ---------------------------------------------------------------- lifecycle

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(Transform)) return go._transform;
            if (type == typeof(RectTransform))
            {
                if (go._transform is RectTransform rt) return rt;
                return ReplaceTransform(go);
            }
            var c = (Component)Activator.CreateInstance(type);
            c._go = go;
            go.components.Add(c);
            FillSerializedDefaults(c);
            if (go.live && go.activeInHierarchy && !deferAwake) Awaken(c);
            return c;
        }

        static RectTransform ReplaceTransform(GameObject go)
        {
            var old = go._transform;
            var rt = new RectTransform
            {
                _go = go, _parent = old._parent, children = old.children, _localPosition = old._localPosition,
                _localRotation = old._localRotation, _localScale = old._localScale
            };
            if (old._parent != null) old._parent.children[old._parent.children.IndexOf(old)] = rt;
            foreach (var child in rt.children) child._parent = rt;
            go.components[go.components.IndexOf(old)] = rt;
            go._transform = rt;
            old.destroyed = true;
            return rt;
        }

        static void Awaken(Component c)
        {
            if (c.awoken || c.destroyed) return;
            c.awoken = true;
            if (!(c is MonoBehaviour m)) return;
            Send(m, "Awake");
            if (m.isActiveAndEnabled && !m.destroyed && !m.enabledNotified)
            {
                m.enabledNotified = true;
                Send(m, "OnEnable");
            }
            pendingStarts.Add(m);
        }

        static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy || go.destroyed) return;
            foreach (var c in go.components.ToList())
            {
                if (!c.awoken) Awaken(c);
                else if (c is MonoBehaviour m && m._enabled && !m.enabledNotified && go.activeInHierarchy)
                {
                    m.enabledNotified = true;
                    Send(m, "OnEnable");
                }
            }
            foreach (var child in go._transform.children.ToList()) Activate(child._go);
        }

        static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToList())
            {
                if (c is MonoBehaviour m && m.enabledNotified)
                {
                    m.enabledNotified = false;
                    Send(m, "OnDisable");
                }
                if (c is MonoBehaviour mb) StopCoroutine(mb, r => true);
            }
            foreach (var child in go._transform.children.ToList())
                if (child._go._active) Deactivate(child._go);
        }

        internal static void ActiveChanged(GameObject go, bool before)
        {
            if (!go.live || go.destroyed || deferAwake || before == go.activeInHierarchy) return;
            if (go.activeInHierarchy) Activate(go);
            else Deactivate(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b._go.live || deferAwake || !b._go.activeInHierarchy || !b.awoken || !(b is MonoBehaviour)) return;
            if (b._enabled && !b.enabledNotified)
            {
                b.enabledNotified = true;
                Send(b, "OnEnable");
            }
            else if (!b._enabled && b.enabledNotified)
            {
                b.enabledNotified = false;
                Send(b, "OnDisable");
            }
        }

        static void ProcessStarts()
        {
            var keep = new List<Component>();
            while (pendingStarts.Count > 0)
            {
                var batch = pendingStarts.ToList();
                pendingStarts.Clear();
                foreach (var c in batch)
                {
                    if (c.destroyed || c.started) continue;
                    if (!((Behaviour)c).isActiveAndEnabled || c._go.pendingDestroy)
                    {
                        keep.Add(c);
                        continue;
                    }
                    c.started = true;
                    Send(c, "Start");
                }
            }
            pendingStarts.AddRange(keep);
        }

        internal static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            if (obj is GameObject go) go.pendingDestroy = true;
            destroyQueue.Add((obj, Time.time + t));
        }

        static void ProcessDestroys()
        {
            var due = destroyQueue.Where(d => d.time <= Time.time + 1e-4f).ToList();
            destroyQueue.RemoveAll(d => due.Contains(d));
            foreach (var d in due) DestroyNow(d.obj, true);
        }

        static void DestroyNow(Object obj, bool messages)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go._transform.children.ToList()) DestroyNow(child._go, messages);
                foreach (var c in go.components.ToList()) DestroyComponent(c, messages);
                go.destroyed = true;
                go._transform._parent?.children.Remove(go._transform);
                allObjects.Remove(go);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c, messages);
                c._go.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool messages)
        {
            if (c.destroyed) return;
            if (messages && c is MonoBehaviour m)
            {
                if (m.enabledNotified) Send(m, "OnDisable");
                if (m.awoken) Send(m, "OnDestroy");
            }
            c.destroyed = true;
            if (c is MonoBehaviour mb) StopCoroutine(mb, r => true);
            invokes.RemoveAll(i => i.owner == c);
        }

        internal static void KeepAlive(Object target)
        {
            var go = target as GameObject ?? (target as Component)?._go;
            if (go == null) return;
            while (go._transform._parent != null) go = go._transform._parent._go;
            go.kept = true;
        }

        internal static Object FindObjectOfType(Type type)
        {
            foreach (var go in allObjects.ToList())
                if (!go.destroyed && go.activeInHierarchy)
                {
                    var c = go.GetComponent(type);
                    if (c != null) return c;
                }
            return null;
        }

        internal static int RootIndex(Transform t) =>
            allObjects.Where(g => g._transform._parent == null).Select(g => g._transform).ToList().IndexOf(t);

        // ---------------------------------------------------------------- serialization

        static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType) &&
            (f.IsPublic || f.IsDefined(typeof(SerializeField), false));

        static IEnumerable<FieldInfo> FieldsOf(Type type, Type stop)
        {
            for (var t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        static bool IsEngineType(Type t) => t.Assembly == typeof(Engine).Assembly;

        /// <summary>Gives null serialized arrays, lists and [Serializable] classes an empty value.</summary>
        internal static void FillSerializedDefaults(Object obj)
        {
            if (IsEngineType(obj.GetType())) return;
            foreach (var f in FieldsOf(obj.GetType(), typeof(MonoBehaviour)).Where(IsSerialized))
            {
                if (f.GetValue(obj) != null) continue;
                var t = f.FieldType;
                if (t.IsArray) f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(obj, Activator.CreateInstance(t));
                else if (t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) &&
                         t.GetConstructor(Type.EmptyTypes) != null && t != typeof(string))
                    f.SetValue(obj, Activator.CreateInstance(t));
            }
        }

        // ---------------------------------------------------------------- Instantiate

        internal static T Instantiate<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            if (original is ScriptableObject so) return (T)(object)CloneScriptable(so);
            var rootSource = original as GameObject ?? (original as Component)._go;
            var map = new Dictionary<Object, Object>();
            var root = CloneObjects(rootSource, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map);
            root.name = rootSource.name + "(Clone)";
            if (parent != null) root._transform.SetParent(parent, false);
            if (position.HasValue) root._transform.position = position.Value;
            if (rotation.HasValue) root._transform.rotation = rotation.Value;
            if (root.live && !deferAwake) Activate(root);
            return (T)map[original];
        }

        static ScriptableObject CloneScriptable(ScriptableObject so)
        {
            var copy = (ScriptableObject)Activator.CreateInstance(so.GetType());
            foreach (var f in FieldsOf(so.GetType(), typeof(ScriptableObject)).Where(IsSerialized)) f.SetValue(copy, f.GetValue(so));
            copy.name = so.name + "(Clone)";
            return copy;
        }

        static GameObject CloneObjects(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, _active = source._active };
            if (source._transform is RectTransform srt)
            {
                var rt = ReplaceTransform(go);
                rt.sizeDelta = srt.sizeDelta;
            }
            go._transform._localPosition = source._transform._localPosition;
            go._transform._localRotation = source._transform._localRotation;
            go._transform._localScale = source._transform._localScale;
            map[source] = go;
            map[source._transform] = go._transform;
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType());
                copy._go = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source._transform.children)
            {
                var childCopy = CloneObjects(child._go, map);
                childCopy._transform._parent = go._transform;
                go._transform.children.Add(childCopy._transform);
            }
            return go;
        }

        static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            bool engine = IsEngineType(source.GetType());
            foreach (var f in FieldsOf(source.GetType(), engine ? typeof(Component) : typeof(MonoBehaviour)))
                if (engine ? !f.IsStatic && !f.IsInitOnly : IsSerialized(f))
                    f.SetValue(target, MapValue(f.GetValue(source), map));
            if (source is Behaviour b) ((Behaviour)target)._enabled = b._enabled;
        }

        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static object MapValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(MapValue(a.GetValue(i), map), i);
                    return arr;
                case UnityEventBase e:
                    return e.CloneWith(target => target is Object t && map.TryGetValue(t, out var m) ? m : target);
                case IList list when value.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copy.Add(MapValue(item, map));
                    return copy;
            }
            var type = value.GetType();
            if (type.IsClass && type != typeof(string) && type.IsDefined(typeof(SerializableAttribute), false) && !(value is Delegate))
                return memberwiseClone.Invoke(value, null);
            return value;
        }

        // ---------------------------------------------------------------- coroutines and Invoke

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner._go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { routine = routine, owner = owner };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                LogException(e);
                more = false;
            }
            if (!more)
            {
                c.done = true;
                coroutines.Remove(c);
                return;
            }
            c.waitFor = c.routine.Current;
            c.yieldFrame = frame;
            if (c.waitFor is WaitForSeconds w) c.waitUntil = Time.time + w.seconds;
            if (c.waitFor is IEnumerator nested) c.waitFor = StartCoroutine(c.owner, nested);
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            switch (c.waitFor)
            {
                case WaitForEndOfFrame _:
                    return endOfFrame;
                case WaitForSeconds _:
                    return !endOfFrame && Time.time >= c.waitUntil - 1e-5f && c.yieldFrame < frame;
                case WWW www:
                    return !endOfFrame && www.isDone;
                case Coroutine inner:
                    return !endOfFrame && (inner.done || !coroutines.Contains(inner));
                default:
                    return !endOfFrame && c.yieldFrame < frame;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToList())
            {
                if (c.done || !coroutines.Contains(c)) continue;
                if (c.owner.destroyed || !c.owner._go.activeInHierarchy)
                {
                    coroutines.Remove(c);
                    continue;
                }
                if (Ready(c, endOfFrame)) Advance(c);
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (var c in coroutines.Where(c => c.owner == (object)owner && which(c)).ToList())
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) =>
            invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + time, repeat = repeat });

        static void RunInvokes()
        {
            foreach (var i in invokes.ToList())
            {
                if (!invokes.Contains(i) || Time.time < i.time - 1e-5f) continue;
                if (i.repeat < 0) invokes.Remove(i);
                else i.time += Math.Max(i.repeat, FrameTime);
                if (!i.owner.destroyed && i.owner._go.activeInHierarchy) Send(i.owner, i.method);
            }
        }
    }
}
