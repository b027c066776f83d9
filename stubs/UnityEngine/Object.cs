// Stand-in for Unity's engine (UnityEngine): objects, components, transforms and the player loop
// that the host drives. Only what the game's scripts and the example host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity objects, components, transforms and the player loop: GameObjects register in
    /// Engine.objects, Destroy queues them until the end of Engine.Frame, and Instantiate clones a
    /// hierarchy and points its references at the copies.
    /// </summary>
    public class Object
    {
        private string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        static bool IsNull(Object o) => o is null || o.destroyed;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other is null && IsNull(this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        /// <summary>
        /// Unlike Unity, which copies only serialized fields, every field is copied; only single
        /// object fields and object arrays are remapped, not lists or other collections.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = source.Clone(map);
            foreach (Object copy in map.Values)
            {
                if (copy is Component c && !(copy is Transform)) Remap(c, map);
            }
            clone.transform.position = source.transform.position;
            Engine.Awaken(clone);
            return (T)map[original];
        }

        // References into the original's hierarchy are pointed at the clone's own objects.
        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(c);
                    if (value is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
                    else if (value is Object[] array && f.FieldType.GetElementType() is Type element)
                    {
                        var copy = Array.CreateInstance(element, array.Length);
                        for (int i = 0; i < array.Length; i++)
                            copy.SetValue(array[i] != null && map.TryGetValue(array[i], out Object m) ? m : array[i], i);
                        f.SetValue(c, copy);
                    }
                }
            }
        }

        public static void Destroy(Object o) => Engine.Destroy(o);

        public static void DontDestroyOnLoad(Object o)
        {
            GameObject go = o as GameObject ?? ((Component)o).gameObject;
            // Unlike Unity, which keeps only root objects this way, a child here marks its whole
            // root as kept.
            go.transform.root.gameObject.dontDestroy = true;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in Engine.objects)
            {
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object => Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool dontDestroy;
        private bool active = true;
        public int layer;

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            Transform t = Array.IndexOf(types, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            t.gameObject = this;
            components.Add(t);
            transform = t;
            Engine.objects.Add(this);
            foreach (Type type in types)
                if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
        }

        public Transform transform { get; private set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            if (value) Engine.Awaken(this);
            else Engine.StopInactiveRoutines();
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy) Engine.Awaken(this);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T found) return found;
            return default;
        }

        internal GameObject Clone(Dictionary<Object, Object> map)
        {
            Type transformType = transform.GetType();
            // Every copied object, children included, gets the (Clone) suffix, while Unity adds it
            // to the top object only.
            var clone = new GameObject(name + "(Clone)", transformType == typeof(RectTransform) ? new[] { transformType } : Type.EmptyTypes);
            clone.active = active;
            clone.layer = layer;
            map[this] = clone;
            map[transform] = clone.transform;
            clone.transform.CopyFrom(transform);
            foreach (Component c in components)
            {
                if (c is Transform) continue;
                var copy = c.Copy();
                copy.gameObject = clone;
                if (copy is MonoBehaviour mb) mb.awoken = mb.started = false;
                clone.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in transform.children.ToArray())
            {
                GameObject childClone = child.gameObject.Clone(map);
                childClone.transform.parentTransform = clone.transform;
                clone.transform.children.Add(childClone.transform);
            }
            return clone;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal Component Copy() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutine(routine);
    }

    /// <summary>
    /// There is no rotation: position and scale compose by offset and per-axis scale only, unlike
    /// Unity's transforms.
    /// </summary>
    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent => parentTransform;
        public Transform root => parentTransform == null ? this : parentTransform.root;
        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition);
            set => localPosition = parentTransform == null ? value : Vector3.Divide(value - parentTransform.position, parentTransform.lossyScale);
        }

        // Keeps the world position and scale, as Unity's SetParent does.
        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position, worldScale = lossyScale;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            localScale = newParent == null ? worldScale : Vector3.Divide(worldScale, newParent.lossyScale);
            position = worldPosition;
        }

        internal virtual void CopyFrom(Transform t)
        {
            localPosition = t.localPosition;
            localScale = t.localScale;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;

        internal override void CopyFrom(Transform t)
        {
            base.CopyFrom(t);
            anchoredPosition = ((RectTransform)t).anchoredPosition;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// The player loop, driven by the host: Frame() runs one frame of 1/60 s (Start, Update,
    /// coroutines, then destroys and scene loads at its end); scenes are built by registered builders.
    /// </summary>
    public static class Engine
    {
        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int resumeFrame;
            public double resumeTime;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static string pendingScene;
        static bool loading;

        public static int frameCount { get; private set; }
        public static double time => frameCount / 60.0;
        public static string sceneName { get; private set; }

        public static void RegisterScene(string name, Action build) => builders[name] = build;

        /// <summary>Destroys every object, even those kept through loads, and starts the clock anew.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects) MarkDestroyed(go);
            objects.Clear();
            routines.Clear();
            destroyQueue.Clear();
            pendingScene = null;
            frameCount = 0;
            AudioSource.heard.Clear();
        }

        internal static void RequestScene(string name) => pendingScene = name;

        /// <summary>Destroys all but the objects kept with DontDestroyOnLoad, builds the scene, then wakes it.</summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null && !go.dontDestroy) MarkDestroyed(go);
            Sweep();
            sceneName = name;
            loading = true;
            try { builders[name](); }
            finally { loading = false; }
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null) Awaken(go);
        }

        /// <summary>Runs one frame; the host's input events, such as a click, run after Start and before Update.</summary>
        public static void Frame(Action events = null)
        {
            // Only Awake, Start and Update are called; Unity's OnEnable, OnDisable, OnDestroy,
            // LateUpdate and FixedUpdate never run here.
            frameCount++;
            var behaviours = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (c is MonoBehaviour mb && mb.enabled && mb.awoken) behaviours.Add(mb);
            foreach (MonoBehaviour mb in behaviours)
            {
                if (!mb.started && Live(mb)) { mb.started = true; Call(mb, "Start"); }
            }
            events?.Invoke();
            foreach (MonoBehaviour mb in behaviours)
            {
                if (Live(mb)) Call(mb, "Update");
            }
            foreach (Routine r in routines.ToArray())
            {
                if (routines.Contains(r) && frameCount >= r.resumeFrame && time + 1e-6 >= r.resumeTime) Step(r);
            }
            Input.EndFrame();
            while (destroyQueue.Count > 0 || pendingScene != null)
            {
                foreach (Object o in destroyQueue.ToArray()) MarkDestroyed(o);
                destroyQueue.Clear();
                Sweep();
                if (pendingScene != null)
                {
                    string name = pendingScene;
                    pendingScene = null;
                    LoadScene(name);
                }
            }
        }

        static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.gameObject.activeInHierarchy;

        static void Call(MonoBehaviour mb, string method)
        {
            var key = (mb.GetType(), method);
            if (!methods.TryGetValue(key, out MethodInfo info))
                methods[key] = info = mb.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            try { info?.Invoke(mb, null); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        // As Unity does, an exception in a script is logged and the loop goes on.
        static void Report(Exception e) => Console.Error.WriteLine("Exception: " + e);

        internal static void Awaken(GameObject go)
        {
            if (loading || go.destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            }
            foreach (Transform child in go.transform.children.ToArray()) Awaken(child.gameObject);
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var r = new Routine { owner = owner, body = body };
            routines.Add(r);
            Step(r);
        }

        internal static void StopCoroutine(IEnumerator body) => routines.RemoveAll(r => r.body == body);

        // A coroutine ends with its object: destroyed or made inactive.
        internal static void StopInactiveRoutines() => routines.RemoveAll(r => !Live(r.owner));

        static void Step(Routine r)
        {
            bool more;
            try { more = Live(r.owner) && r.body.MoveNext(); }
            catch (Exception e) { Report(e); more = false; }
            if (!more)
            {
                routines.Remove(r);
                return;
            }
            r.resumeFrame = frameCount + 1;
            // Any yielded value other than WaitForSeconds, such as a nested enumerator, just waits
            // one frame here, while Unity runs a yielded enumerator as a nested coroutine.
            r.resumeTime = r.body.Current is WaitForSeconds wait ? time + wait.seconds : 0;
        }

        internal static void Destroy(Object o) => destroyQueue.Add(o);

        static void MarkDestroyed(Object o)
        {
            if (o is GameObject go)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
                foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
            }
            else if (o is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
        }

        static void Sweep()
        {
            foreach (GameObject go in objects)
                if (go.destroyed && go.transform.parent != null && !go.transform.parent.gameObject.destroyed)
                    go.transform.parent.children.Remove(go.transform);
            objects.RemoveAll(go => go.destroyed);
            routines.RemoveAll(r => r.owner.destroyed);
        }
    }
}
