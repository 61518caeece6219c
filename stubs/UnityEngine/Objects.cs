// Stand-in for the game engine's object model: Object, GameObject, Component, Transform, MonoBehaviour and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        string mName = string.Empty;
        internal bool destroyed;

        public virtual string name { get => mName; set => mName = value; }

        static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => Host.Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Host.Instantiate(original, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Host.Instantiate(original, null);
            Transform t = copy is GameObject g ? g.transform : copy is Component c ? c.transform : null;
            if (!ReferenceEquals(t, null)) { t.position = position; t.rotation = rotation; }
            return copy;
        }
        internal Object CloneOther() => (Object)MemberwiseClone();

        public static void Destroy(Object o) { if (!Dead(o)) Host.destroyQueue.Add(o); }
        public static void DestroyImmediate(Object o) => Host.DestroyNow(o);
        /// <summary>
        /// Moves the whole root hierarchy of the given object to the kept scene even when the
        /// object is a child, whereas Unity's DontDestroyOnLoad works only on root objects.
        /// </summary>
        public static void DontDestroyOnLoad(Object o)
        {
            GameObject g = o as GameObject ?? (o as Component)?.gameObject;
            if (!Dead(g) && !ReferenceEquals(g.Root().sceneData, null)) g.Root().sceneData = Host.ddolScene;
        }
        /// <summary>
        /// Collects only components on active objects, so FindObjectsOfType&lt;GameObject&gt;()
        /// gives an empty array here, while Unity returns the GameObjects.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (GameObject g in Host.AllObjects())
                if (g.activeInHierarchy)
                    foreach (Component c in g.components) if (c is T t) list.Add(t);
            return list.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal SceneData sceneData;
        internal bool activeSelfValue = true;
        public Transform transform { get; internal set; }
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(Host.activeScene, name, new[] { typeof(Transform) }) { }
        public GameObject(string name, params Type[] components) : this(Host.activeScene, name, components) { }
        internal GameObject(SceneData scene, string name, Type[] types)
        {
            this.name = name;
            sceneData = scene;
            Transform t = Array.IndexOf(types, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            t.gameObject = this;
            transform = t;
            components.Add(t);
            Host.all.Add(this);
            foreach (Type type in types) if (type != typeof(Transform) && type != typeof(RectTransform)) AddComponent(type);
        }

        public GameObject gameObject => this;
        public Scene scene => new Scene(Root().sceneData);
        internal GameObject Root() { Transform t = transform; while (!ReferenceEquals(t.parentT, null)) t = t.parentT; return t.gameObject; }
        internal bool live => !ReferenceEquals(Root().sceneData, null) && !destroyed;

        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && (ReferenceEquals(transform.parentT, null) || transform.parentT.gameObject.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            if (!value) Host.StopCoroutinesUnder(this);
            else if (activeInHierarchy && live && !Host.building) Host.AwakeUnder(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (!(transform is RectTransform)) Host.SwapToRect(this);
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Host.Added(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default;
        }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform c in transform.children)
            {
                found = c.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default;
        }
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = transform; !ReferenceEquals(t, null); t = t.parentT)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => gameObject.GetComponentInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null || destroyed) return null;
            if (!gameObject.activeInHierarchy)
            {
                Host.Report(new InvalidOperationException("Coroutine couldn't be started because the game object '" + name + "' is inactive!"));
                return null;
            }
            var co = new Coroutine { owner = this };
            co.stack.Push(routine);
            Host.coroutines.Add(co);
            Host.Advance(co);
            return co;
        }
        public void StopAllCoroutines() { foreach (Coroutine co in Host.coroutines) if (ReferenceEquals(co.owner, this)) co.done = true; }
    }

    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 lp, ls = Vector3.one;
        Quaternion lr = Quaternion.identity;
        internal Transform() { }

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value.Normalized(); }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => ReferenceEquals(parentT, null) ? lp : parentT.TransformPoint(lp);
            set => lp = ReferenceEquals(parentT, null) ? value : parentT.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => ReferenceEquals(parentT, null) ? lr : (parentT.rotation * lr).Normalized();
            set => localRotation = ReferenceEquals(parentT, null) ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        internal Vector3 lossyScale => ReferenceEquals(parentT, null) ? ls : Vector3.Scale(parentT.lossyScale, ls);

        public void Rotate(Vector3 eulers) => localRotation = lr * Quaternion.Euler(eulers);
        public Vector3 TransformVector(Vector3 v)
        {
            Vector3 r = lr * Vector3.Scale(ls, v);
            return ReferenceEquals(parentT, null) ? r : parentT.TransformVector(r);
        }
        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 r = lp + lr * Vector3.Scale(ls, p);
            return ReferenceEquals(parentT, null) ? r : parentT.TransformPoint(r);
        }
        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            if (!ReferenceEquals(parentT, null)) p = parentT.InverseTransformPoint(p);
            Vector3 r = Quaternion.Inverse(lr) * (p - lp);
            return new Vector3(Div(r.x, ls.x), Div(r.y, ls.y), Div(r.z, ls.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentT)) return;
            for (Transform t = p; !ReferenceEquals(t, null); t = t.parentT) if (ReferenceEquals(t, this)) throw new InvalidOperationException("SetParent would make a loop");
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            SceneData oldScene = gameObject.Root().sceneData;
            bool wasActive = gameObject.activeInHierarchy;
            if (!ReferenceEquals(parentT, null)) parentT.children.Remove(this);
            parentT = p;
            if (!ReferenceEquals(p, null)) p.children.Add(this);
            else gameObject.sceneData = oldScene;
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = ReferenceEquals(p, null) ? Vector3.one : p.lossyScale;
                ls = new Vector3(ps.x == 0 ? ws.x : ws.x / ps.x, ps.y == 0 ? ws.y : ws.y / ps.y, ps.z == 0 ? ws.z : ws.z / ps.z);
            }
            if (!wasActive && gameObject.activeInHierarchy && gameObject.live && !Host.building) Host.AwakeUnder(gameObject);
        }
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children) if (c.gameObject.name == part) { next = c; break; }
                if (ReferenceEquals(next, null)) return null;
                t = next;
            }
            return t;
        }

        internal void CopyLocal(Transform from) { lp = from.lp; lr = from.lr; ls = from.ls; }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        internal RectTransform() { }
        // Anchors sit at the parent's centre, so the anchored position is the local x/y.
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int mode;          // 0 next frame, 1 game time, 2 end of frame, 3 another coroutine
        internal int frame;
        internal float until;
        internal Coroutine waitFor;
    }
}
