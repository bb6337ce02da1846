// Stand-in for the Unity engine (UnityEngine): objects, components, game objects, transforms,
// coroutine handles and resources, as far as the TCM game uses them. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed, dying;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value ?? ""; }

        /// <summary>Destroys at once; afterwards the object compares equal to null. Destroy(null) does nothing.</summary>
        public static void Destroy(Object obj) => EngineLoop.Destroy(obj);
        /// <summary>
        /// This stub's empty body does nothing, unlike Unity, which keeps the target across scene
        /// loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static Object Instantiate(Object original) => EngineLoop.Instantiate(original);
        public static T Instantiate<T>(T original) where T : Object => (T)EngineLoop.Instantiate(original);

        /// <summary>Live objects of type T (GameObjects: active ones only), in creation order.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object => EngineLoop.FindObjectsOfType<T>();

        // Unity's "fake null": a destroyed object equals null.
        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object x, Object y) => IsNull(x) ? IsNull(y) : !IsNull(y) && ReferenceEquals(x, y);
        public static bool operator !=(Object x, Object y) => !(x == y);
        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => $"{name} ({GetType().FullName})";
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        internal virtual void OnCloned() { }
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set { if (isEnabled == value) return; isEnabled = value; if (this is MonoBehaviour mb) EngineLoop.Refresh(mb); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enabledSent;

        /// <summary>Runs the routine at once up to its first yield, then once per frame after Update.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);
        /// <summary>Stops exactly the coroutine started with this iterator.</summary>
        public void StopCoroutine(IEnumerator routine) => EngineLoop.StopCoroutine(routine);
        public static void print(object message) => Debug.Log(message);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool activeSelf = true, isAsset;

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool register)
        {
            this.name = name;
            tr = new Transform { go = this };
            components.Add(tr);
            if (register) EngineLoop.Register(this);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;

        internal bool activeInHierarchy => activeSelf && (tr.parentTr == null || tr.parentTr.go.activeInHierarchy);

        /// <summary>The first active object with this name (null if none).</summary>
        public static GameObject Find(string name) => EngineLoop.Find(name);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return tr;
            if (type == typeof(RectTransform)) return tr as RectTransform ?? ReplaceTransform(new RectTransform());
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            EngineLoop.ComponentAdded(c);
            return c;
        }

        // A GameObject has one Transform; adding a RectTransform replaces it, as in Unity.
        Transform ReplaceTransform(Transform n)
        {
            var old = tr;
            n.go = this;
            n.CopyLocal(old);
            n.parentTr = old.parentTr;
            if (n.parentTr != null) n.parentTr.children[n.parentTr.children.IndexOf(old)] = n;
            foreach (var child in old.children) { child.parentTr = n; n.children.Add(child); }
            old.children.Clear();
            components[components.IndexOf(old)] = n;
            tr = n;
            return n;
        }

        public T GetComponent<T>() => GetComponent(typeof(T)) is T t ? t : default;

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            EngineLoop.RefreshTree(this);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTr;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPosition, localScaleValue = new Vector3(1, 1, 1);
        internal Quaternion localRotation = Quaternion.identity;

        internal void CopyLocal(Transform t) { localPosition = t.localPosition; localScaleValue = t.localScaleValue; localRotation = t.localRotation; }

        /// <summary>World position (parents contribute their position; rotation and scale of parents are ignored).</summary>
        public Vector3 position
        {
            get => parentTr == null ? localPosition : Vector3.Add(parentTr.position, localPosition);
            set => localPosition = parentTr == null ? value : Vector3.Sub(value, parentTr.position);
        }

        /// <summary>
        /// This stub reads and writes only the local rotation, while Unity's rotation is the world
        /// rotation, which includes the parents' rotations.
        /// </summary>
        public Quaternion rotation { get => localRotation; set => localRotation = value; }
        public Vector3 localScale { get => localScaleValue; set => localScaleValue = value; }

        public Transform parent { get => parentTr; set => SetParent(value, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            for (var p = parent; p != null; p = p.parentTr) if (p == this) return;   // no cycles
            var world = position;
            parentTr?.children.Remove(this);
            parentTr = parent is null || parent.destroyed ? null : parent;
            parentTr?.children.Add(this);
            if (worldPositionStays) position = world;
            EngineLoop.RefreshTree(go);
        }

        /// <summary>Enumerates the direct children (a snapshot, so children may be destroyed meanwhile).</summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool isDone = true;
    }

    /// <summary>Handle of a running coroutine.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal double resumeAt = double.NegativeInfinity;
        internal AsyncOperation waitOp;
        internal long lastFrame = -1;
        internal bool done;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();

        /// <summary>Host/test API: makes Load(path) return this prefab. A GameObject leaves the scene
        /// (no Start/Update, not found by Find) and serves only as an original for Instantiate.</summary>
        public static void Register(string path, Object prefab)
        {
            prefabs[path] = prefab;
            if (prefab is GameObject go) EngineLoop.MakeAsset(go);
        }

        internal static void Clear() => prefabs.Clear();

        /// <summary>
        /// This stub returns only prefabs given to Register (a null entry counts as missing), while
        /// Unity loads assets from the project's Resources folders.
        /// </summary>
        public static Object Load(string path) => prefabs.TryGetValue(path, out var o) && o != null ? o : null;

        public static Object Load(string path, Type systemTypeInstance)
        {
            var o = Load(path);
            if (o != null && systemTypeInstance.IsInstanceOfType(o)) return o;
            return systemTypeInstance == typeof(AudioClip) ? LoadClipFile(path) : null;
        }

        /// <summary>Registered prefabs; for AudioClip also Application.dataPath/Resources/&lt;path&gt;.ogg (or .wav).</summary>
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        static AudioClip LoadClipFile(string path)
        {
            foreach (var ext in new[] { ".ogg", ".wav" })
            {
                var file = Path.Combine(Application.dataPath, "Resources", path + ext);
                if (File.Exists(file)) return MediaInfo.LoadClip(file);
            }
            return null;
        }
    }
}
