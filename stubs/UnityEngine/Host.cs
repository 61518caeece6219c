// Stand-in for the game engine's runtime: scenes, prefabs, the frame loop, lifecycle calls, coroutines, destruction; Host is the hook a host program drives it with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        public readonly string name;
        public SceneData(string name) { this.name = name; }
    }

    public static class Host
    {
        public static string dataPath = "save";
        public static int screenWidth = 1080, screenHeight = 1920;
        // Exceptions thrown by game code during lifecycle calls, coroutines and events (the engine logs and goes on).
        public static readonly List<Exception> errors = new List<Exception>();

        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly SceneData ddolScene = new SceneData("DontDestroyOnLoad");
        internal static SceneData activeScene = new SceneData("Untitled");
        internal static bool building, inStep, endOfFrame;
        internal static int frame;
        internal static double time;
        internal static float deltaTime;
        internal static bool mouseDown;
        internal static Vector3 mousePos;
        internal static string pendingLoad;
        internal static readonly HashSet<(GameObject, GameObject)> ignored = new HashSet<(GameObject, GameObject)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();

        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        public static void RegisterPrefab(string resourcesPath, GameObject prefab) => prefabs[resourcesPath] = prefab;
        public static GameObject NewPrefab(string name, params Type[] components)
        {
            var types = new List<Type> { typeof(Transform) };
            types.AddRange(components);
            return new GameObject(null, name, types.ToArray());
        }

        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action build)) throw new ArgumentException("no scene registered as " + name);
            FlushDestroyQueue();
            foreach (GameObject g in all.ToArray())
                if (!g.destroyed && ReferenceEquals(g.transform.parentT, null) && g.sceneData == activeScene) DestroyNow(g);
            activeScene = new SceneData(name);
            building = true;
            try { build(); }
            finally { building = false; }
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.awoken && !mb.destroyed && mb.gameObject.live && mb.gameObject.activeInHierarchy) CallAwake(mb);
        }

        /// <summary>
        /// Each step advances time by a fixed dt, one sixtieth of a second unless another is given,
        /// whereas Unity measures deltaTime from the real length of each frame.
        /// </summary>
        public static void Step(float dt = 1f / 60f)
        {
            inStep = true;
            endOfFrame = false;
            frame++;
            deltaTime = dt;
            time += dt;
            try
            {
                RunStarts();
                foreach (MonoBehaviour mb in behaviours.ToArray())
                    if (mb.started && Runs(mb)) Call(mb, 2);
                Resume(false);
                foreach (MonoBehaviour mb in behaviours.ToArray())
                    if (mb.started && Runs(mb)) Call(mb, 3);
                RunStarts();
                endOfFrame = true;
                Resume(true);
                FlushDestroyQueue();
                behaviours.RemoveAll(b => b.destroyed);
                coroutines.RemoveAll(c => c.done);
                if (pendingLoad != null)
                {
                    string n = pendingLoad;
                    pendingLoad = null;
                    try { LoadScene(n); } catch (Exception e) { Report(e); }
                }
            }
            finally
            {
                inStep = false;
                endOfFrame = false;
            }
        }

        public static void Run(float seconds)
        {
            int n = (int)Math.Ceiling(seconds * 60 - 1e-4);
            for (int i = 0; i < n; i++) Step();
        }

        public static void SetMouse(bool down, Vector3 pos) { mouseDown = down; mousePos = pos; }

        /// <summary>
        /// Needs no colliders, rigidbodies or physics contact: any two objects passed in get
        /// OnCollisionEnter on every behaviour of each, while Unity sends it only when colliders
        /// actually touch.
        /// </summary>
        public static void Collide(GameObject a, GameObject b)
        {
            if (a == null || b == null || ignored.Contains((a, b))) return;
            Deliver(a, b);
            Deliver(b, a);
        }

        static void Deliver(GameObject to, GameObject other)
        {
            if (to == null || !to.activeInHierarchy) return;
            var hit = new Collision { gameObject = other };
            foreach (Component c in to.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) Call(mb, 5, hit);
        }

        public static IEnumerable<GameObject> AllObjects()
        {
            var list = new List<GameObject>();
            foreach (SceneData s in new[] { activeScene, ddolScene })
                foreach (GameObject g in all)
                    if (!g.destroyed && ReferenceEquals(g.transform.parentT, null) && g.sceneData == s) AddTree(g, list);
            return list;
        }

        static void AddTree(GameObject g, List<GameObject> list)
        {
            list.Add(g);
            foreach (Transform c in g.transform.children) AddTree(c.gameObject, list);
        }

        public static void Reset()
        {
            foreach (GameObject g in all.ToArray())
                if (!g.destroyed && ReferenceEquals(g.transform.parentT, null)) DestroyNow(g);
            all.Clear(); behaviours.Clear(); coroutines.Clear(); destroyQueue.Clear();
            scenes.Clear(); prefabs.Clear(); resources.Clear(); ignored.Clear(); errors.Clear();
            activeScene = new SceneData("Untitled");
            building = inStep = endOfFrame = false;
            frame = 0; time = 0; deltaTime = 0;
            mouseDown = false;
            mousePos = Vector3.zero;
            pendingLoad = null;
            PlayerPrefs.Drop();
        }

        // ---- engine internals ----

        internal static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            errors.Add(e);
            Console.Error.WriteLine("[error] " + e);
        }

        static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.gameObject.live && mb.gameObject.activeInHierarchy;

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started || !mb.awoken || !Runs(mb)) continue;
                mb.started = true;
                if (Call(mb, 1) is IEnumerator e) mb.StartCoroutine(e);
            }
        }

        internal static void Added(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            behaviours.Add(mb);
            if (!building && mb.gameObject.live && mb.gameObject.activeInHierarchy) CallAwake(mb);
        }

        static void CallAwake(MonoBehaviour mb)
        {
            mb.awoken = true;
            Call(mb, 0);
        }

        internal static void AwakeUnder(GameObject root)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.awoken || mb.destroyed || !mb.gameObject.activeInHierarchy) continue;
                for (Transform t = mb.transform; !ReferenceEquals(t, null); t = t.parentT)
                    if (ReferenceEquals(t.gameObject, root)) { CallAwake(mb); break; }
            }
        }

        internal static void StopCoroutinesUnder(GameObject root)
        {
            foreach (Coroutine co in coroutines)
                for (Transform t = co.owner.transform; !ReferenceEquals(t, null); t = t.parentT)
                    if (ReferenceEquals(t.gameObject, root)) { co.done = true; break; }
        }

        /// <summary>
        /// Only these six messages are ever sent; Unity also calls OnEnable, OnDisable,
        /// FixedUpdate, trigger messages and more, none of which this stub invokes.
        /// </summary>
        static readonly string[] lifecycle = { "Awake", "Start", "Update", "LateUpdate", "OnDestroy", "OnCollisionEnter" };
        static readonly Dictionary<Type, MethodInfo[]> methodCache = new Dictionary<Type, MethodInfo[]>();

        static object Call(MonoBehaviour mb, int which, object arg = null)
        {
            Type type = mb.GetType();
            if (!methodCache.TryGetValue(type, out MethodInfo[] methods))
            {
                methods = new MethodInfo[lifecycle.Length];
                for (int i = 0; i < lifecycle.Length; i++)
                    for (Type t = type; methods[i] == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                        foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                            if (m.Name == lifecycle[i] && m.GetParameters().Length <= 1) { methods[i] = m; break; }
                methodCache[type] = methods;
            }
            MethodInfo method = methods[which];
            if (method == null) return null;
            try { return method.Invoke(mb, method.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (Exception e) { Report(e); return null; }
        }

        internal static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { co.done = true; Report(e); return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count > 0) continue;
                    co.done = true;
                    foreach (Coroutine w in coroutines.ToArray())
                        if (!w.done && w.mode == 3 && ReferenceEquals(w.waitFor, co)) Advance(w);
                    return;
                }
                object y = top.Current;
                if (y is IEnumerator inner) { co.stack.Push(inner); continue; }
                if (y is Coroutine other)
                {
                    if (other.done) continue;
                    co.mode = 3; co.waitFor = other;
                }
                else if (y is WaitForSeconds w) { co.mode = 1; co.until = (float)(time + w.seconds); co.frame = frame + 1; }
                else if (y is WaitForEndOfFrame) { co.mode = 2; co.frame = inStep && !endOfFrame ? frame : frame + 1; }
                else { co.mode = 0; co.frame = frame + 1; }
                return;
            }
        }

        static void Resume(bool eof)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                bool ready = eof ? co.mode == 2 && co.frame <= frame
                    : (co.mode == 0 && co.frame <= frame) || (co.mode == 1 && co.frame <= frame && time + 1e-5 >= co.until)
                      || (co.mode == 3 && co.waitFor.done);
                if (ready) Advance(co);
            }
        }

        static void FlushDestroyQueue()
        {
            while (destroyQueue.Count > 0)
            {
                Object[] list = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            // Destroying a Transform on its own does nothing in this stub; Unity also refuses it,
            // but it logs an error.
            if (o is GameObject g)
            {
                foreach (Transform c in g.transform.children.ToArray()) DestroyNow(c.gameObject);
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour mb && mb.awoken) Call(mb, 4);
                g.destroyed = true;
                foreach (Component c in g.components) { c.destroyed = true; if (c is MonoBehaviour mb) mb.StopAllCoroutines(); }
                Transform p = g.transform.parentT;
                if (!ReferenceEquals(p, null)) { p.children.Remove(g.transform); g.transform.parentT = null; }
                all.Remove(g);
            }
            else if (o is Transform) { }
            else if (o is Component comp)
            {
                if (comp is MonoBehaviour mb) { if (mb.awoken) Call(mb, 4); mb.StopAllCoroutines(); }
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
            }
            else o.destroyed = true;
        }

        internal static void SwapToRect(GameObject g)
        {
            Transform old = g.transform;
            var rt = new RectTransform { gameObject = g };
            rt.CopyLocal(old);
            rt.parentT = old.parentT;
            if (!ReferenceEquals(old.parentT, null)) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
            foreach (Transform c in old.children) { c.parentT = rt; rt.children.Add(c); }
            g.components[0] = rt;
            g.transform = rt;
            old.destroyed = true;
        }

        // ---- Instantiate: deep copy of a hierarchy, references into it re-pointed to the copy ----

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) return (T)original.CloneOther();
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            GameObject root = CloneTree(src, parent, map, pairs);
            root.name = src.name + " (Clone)";
            if (ReferenceEquals(parent, null)) root.sceneData = activeScene;
            foreach (var (s, d) in pairs)
            {
                if (s is Behaviour sb) ((Behaviour)d).enabled = sb.enabled;
                // Every instance field is copied, private and non-serialized ones included, and
                // collections other than arrays and List<T>, such as a Dictionary, stay shared
                // with the original; Unity's Instantiate copies only serialized fields and leaves
                // the rest at their initial values.
                foreach (FieldInfo f in FieldsOf(s.GetType())) f.SetValue(d, Remap(f.GetValue(s), map));
            }
            foreach (var (_, d) in pairs) if (!d.destroyed) Added(d);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject s, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var d = new GameObject(null, s.name, new[] { s.transform is RectTransform ? typeof(RectTransform) : typeof(Transform) });
            d.tag = s.tag;
            d.activeSelfValue = s.activeSelfValue;
            d.transform.CopyLocal(s.transform);
            if (s.transform is RectTransform sr && d.transform is RectTransform dr) { dr.sizeDelta = sr.sizeDelta; dr.pivot = sr.pivot; }
            map[s] = d;
            map[s.transform] = d.transform;
            if (!ReferenceEquals(parent, null)) { d.transform.parentT = parent; parent.children.Add(d.transform); }
            for (int i = 1; i < s.components.Count; i++)
            {
                Component sc = s.components[i];
                var dc = (Component)Activator.CreateInstance(sc.GetType(), true);
                dc.gameObject = d;
                d.components.Add(dc);
                map[sc] = dc;
                pairs.Add((sc, dc));
            }
            foreach (Transform c in s.transform.children) CloneTree(c.gameObject, d.transform, map, pairs);
            return d;
        }

        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();
        static List<FieldInfo> FieldsOf(Type type)
        {
            if (fieldCache.TryGetValue(type, out var list)) return list;
            list = new List<FieldInfo>();
            for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic));
            return fieldCache[type] = list;
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                // A UnityEvent field becomes a new empty event, so persistent listeners set on the
                // original are lost, while Unity copies those persistent listeners into the clone.
                case UnityEventBase e: return Activator.CreateInstance(e.GetType());
                case Array a:
                    var copy = (Array)a.Clone();
                    if (a.Rank == 1 && !a.GetType().GetElementType().IsValueType)
                        for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                    return copy;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var n = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object item in l) n.Add(Remap(item, map));
                    return n;
                default: return v;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Only name exists here; Unity's Scene also reports buildIndex, path, isLoaded and more.
    /// </summary>
    public struct Scene
    {
        readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name => data?.name;
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Host.pendingLoad = sceneName;
        public static Scene GetActiveScene() => new Scene(Host.activeScene);
    }
}
