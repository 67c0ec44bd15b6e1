// Stand-in for Unity's engine core (UnityEngine.Object, GameObject, Component, Transform, MonoBehaviour,
// the player loop, Invoke, coroutines, SendMessage, SceneManager). Nothing is rendered; the host program
// builds scene objects in code and calls Engine.Step for each frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        static int nextId = 1;
        int id = nextId++;
        internal bool destroyed;
        string objectName = string.Empty;

        public virtual string name { get { return objectName; } set { objectName = value; } }
        public int GetInstanceID() { return id; }

        static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (Dead(a) || Dead(b)) return Dead(a) && Dead(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !Dead(o); }
        public override bool Equals(object o) { return o is Object other ? this == other : o == null && destroyed; }
        public override int GetHashCode() { return id; }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object o)
        {
            if (o) Engine.destroyQueue.Add(o);
        }
        public static void DestroyImmediate(Object o) { if (o) o.DestroyNow(); }
        internal virtual void DestroyNow() { destroyed = true; }

        /// <summary>
        /// For a child object this stub keeps the whole root it belongs to, whereas Unity only
        /// accepts root objects or components on them and logs a warning otherwise.
        /// </summary>
        public static void DontDestroyOnLoad(Object o)
        {
            GameObject go = o as GameObject ?? (o as Component)?.gameObject;
            if (go) Engine.keptRoots.Add(go.transform.root.gameObject);
        }

        public static Object FindObjectOfType(Type t)
        {
            foreach (GameObject go in Engine.AllObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (t.IsInstanceOfType(c) && c) return c;
            return null;
        }

        public static Object Instantiate(Object original) { return Cloner.Clone(original, null); }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent); }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool awoken;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            AddComponentInternal(typeof(Transform));
            Engine.roots.Add(this);
            awoken = !Engine.building;
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return !destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            bool now = activeInHierarchy;
            if (!was && now) Engine.Activate(this);
            else if (was && !now) Engine.Deactivate(this);
        }

        internal Component AddComponentInternal(Type t)
        {
            Component c = (Component)Activator.CreateInstance(t);
            c.go = this;
            c.name = name;
            components.Add(c);
            return c;
        }

        public Component AddComponent(Type t)
        {
            Component c = AddComponentInternal(t);
            if (activeInHierarchy && awoken) Engine.Wake(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type t)
        {
            foreach (Component c in components)
                if (t.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T[] GetComponents<T>()
        {
            List<T> r = new List<T>();
            foreach (Component c in components) if (c is T t && !c.destroyed) r.Add(t);
            return r.ToArray();
        }
        /// <summary>
        /// Unlike Unity, which by default skips inactive objects, this stub checks the object
        /// itself and every child below it whether they are active or not.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            object c = GetComponent(typeof(T));
            if (c != null) return (T)c;
            foreach (Transform t in transform.children)
            {
                T r = t.gameObject.GetComponentInChildren<T>();
                if (r != null) return r;
            }
            return default(T);
        }

        public override string name
        {
            get { return base.name; }
            set { base.name = value; foreach (Component c in components) c.SetNameOnly(value); }
        }

        public void SendMessage(string method) { SendMessage(method, null); }
        public void SendMessage(string method, object value)
        {
            bool found = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) found |= Engine.CallByName(mb, method, value);
            if (!found) Debug.LogError("SendMessage " + method + " has no receiver on " + name);
        }

        public static GameObject Find(string path)
        {
            string[] parts = path.TrimStart('/').Split('/');
            foreach (GameObject root in Engine.roots.ToArray())
                if (root.name == parts[0] && root.activeInHierarchy)
                {
                    Transform t = root.transform;
                    for (int i = 1; i < parts.Length && t != null; i++) t = t.FindChild(parts[i]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
            if (parts.Length == 1)
                foreach (GameObject go in Engine.AllObjects())
                    if (go.name == path && go.activeInHierarchy) return go;
            return null;
        }

        /// <summary>
        /// Scripts get OnDisable through Deactivate but never OnDestroy in this stub, whereas Unity
        /// calls OnDestroy on each script of a destroyed object.
        /// </summary>
        internal override void DestroyNow()
        {
            if (destroyed) return;
            bool was = activeInHierarchy;
            if (was) Engine.Deactivate(this);
            foreach (Transform t in transform.children.ToArray()) t.gameObject.DestroyNow();
            foreach (Component c in components) { c.destroyed = true; if (c is MonoBehaviour mb) mb.StopAll(); }
            destroyed = true;
            if (transform.parent != null) transform.parent.children.Remove(transform);
            Engine.roots.Remove(this);
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }

        internal void SetNameOnly(string n) { base.name = n; }
        public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }

        public Component GetComponent(Type t) { return go.GetComponent(t); }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public void SendMessage(string method) { go.SendMessage(method); }
        public void SendMessage(string method, object value) { go.SendMessage(method, value); }

        /// <summary>
        /// Destroying a single script here only marks it and stops its coroutines; Unity would also
        /// call its OnDisable and OnDestroy.
        /// </summary>
        internal override void DestroyNow()
        {
            if (this is Transform) { go.DestroyNow(); return; }
            destroyed = true;
            if (this is MonoBehaviour mb) mb.StopAll();
            go.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour mb && go != null && go.activeInHierarchy && mb.awoken) Engine.SetEnabled(mb, value);
            }
        }
    }

    public class Coroutine
    {
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal bool done;
        internal object waitFor;
        internal float waitUntil;
        internal int frame;
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnabled;
        internal List<Coroutine> coroutines = new List<Coroutine>();
        internal List<Engine.Timer> timers = new List<Engine.Timer>();

        public static void print(object message) { Debug.Log(message); }

        public void Invoke(string method, float time) { timers.Add(new Engine.Timer { method = method, at = Time.time + time, repeat = -1 }); }
        public void InvokeRepeating(string method, float time, float repeat) { timers.Add(new Engine.Timer { method = method, at = Time.time + time, repeat = repeat }); }
        public void CancelInvoke() { timers.Clear(); }
        public void CancelInvoke(string method) { timers.RemoveAll(t => t.method == method); }
        public bool IsInvoking(string method) { return timers.Exists(t => t.method == method); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = this };
            c.stack.Push(routine);
            coroutines.Add(c);
            Engine.Advance(c);
            return c;
        }
        internal void StopAll() { foreach (Coroutine c in coroutines) c.done = true; coroutines.Clear(); }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Jumps straight from 0 to 1 in this stub; Unity's progress also passes through values in
        /// between while the load runs.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
    }

    /// <summary>The player loop: the host calls Step once a frame.</summary>
    public static class Engine
    {
        internal class Timer { public string method; public float at; public float repeat; }

        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<GameObject> keptRoots = new List<GameObject>();
        internal static List<Object> destroyQueue = new List<Object>();
        static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

        /// <summary>The host's builder of each scene, by name, for SceneManager.</summary>
        public static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        static string pendingScene;
        static AsyncOperation pendingOperation;
        /// <summary>While a scene is built, Awake waits until EndScene, as Unity wakes a loaded scene at once.</summary>
        internal static bool building;

        /// <summary>Unloads every object, kept ones too, as a new run of the player starts empty.</summary>
        public static void Clear()
        {
            foreach (GameObject root in roots.ToArray()) root.DestroyNow();
            keptRoots.Clear();
            destroyQueue.Clear();
            behaviours.Clear();
            pendingScene = null;
            Application.isQuitting = false;
        }

        public static void BeginScene() { building = true; }
        public static void EndScene()
        {
            building = false;
            foreach (GameObject root in roots.ToArray())
                if (root.activeInHierarchy && !root.awoken) Activate(root);
        }

        internal static IEnumerable<GameObject> AllObjects()
        {
            foreach (GameObject root in roots.ToArray())
                foreach (GameObject g in Walk(root)) yield return g;
        }
        static IEnumerable<GameObject> Walk(GameObject g)
        {
            yield return g;
            foreach (Transform t in g.transform.children.ToArray())
                foreach (GameObject c in Walk(t.gameObject)) yield return c;
        }

        internal static void Activate(GameObject g)
        {
            if (building) return;
            foreach (GameObject o in Walk(g))
            {
                if (!o.activeInHierarchy) continue;
                o.awoken = true;
                foreach (Component c in o.components.ToArray()) Wake(c);
            }
        }

        internal static void Wake(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                behaviours.Add(mb);
                Call(mb, "Awake");
                CallByName(mb, "OnApplicationPause", false);
            }
            if (mb.enabled && mb.go.activeInHierarchy) SetEnabled(mb, true);
        }

        internal static void SetEnabled(MonoBehaviour mb, bool on)
        {
            if (mb.onEnabled == on) return;
            mb.onEnabled = on;
            Call(mb, on ? "OnEnable" : "OnDisable");
        }

        internal static void Deactivate(GameObject g)
        {
            foreach (GameObject o in Walk(g))
                foreach (Component c in o.components.ToArray())
                    if (c is MonoBehaviour mb && mb.awoken)
                    {
                        mb.StopAll();
                        SetEnabled(mb, false);
                    }
        }

        static MethodInfo Find(Type t, string method, int args)
        {
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == method && m.GetParameters().Length == args) return m;
            return null;
        }

        internal static void Call(MonoBehaviour mb, string method)
        {
            MethodInfo m = Find(mb.GetType(), method, 0);
            if (m != null) Run(mb, m, null);
        }

        internal static bool CallByName(MonoBehaviour mb, string method, object value)
        {
            MethodInfo m = value != null ? Find(mb.GetType(), method, 1) : null;
            if (m == null) { m = Find(mb.GetType(), method, 0); value = null; }
            if (m == null) m = Find(mb.GetType(), method, 1);
            if (m == null) return false;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
            object r = Run(mb, m, args);
            if (r is IEnumerator e && mb.go.activeInHierarchy) mb.StartCoroutine(e);
            return true;
        }

        /// <summary>An exception in a script's callback is logged and the loop goes on, as in Unity.</summary>
        static object Run(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        static void Guard(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Advance(Coroutine c)
        {
            // A coroutine resumes at most once a frame, so yielding null waits for the next one.
            c.frame = Time.frameCount;
            while (!c.done)
            {
                IEnumerator e = c.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); c.done = true; break; }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                object y = e.Current;
                if (y is IEnumerator inner) { c.stack.Push(inner); continue; }
                c.waitFor = y;
                if (y is WaitForSeconds w) c.waitUntil = Time.time + w.seconds;
                return;
            }
            c.owner.coroutines.Remove(c);
        }

        static bool Waiting(Coroutine c)
        {
            object y = c.waitFor;
            if (y is WaitForSeconds) return Time.time < c.waitUntil;
            if (y is WWW w) return !w.isDone;
            if (y is AsyncOperation a) return !a.isDone;
            if (y is Coroutine other) return !other.done;
            return false;
        }

        /// <summary>One frame: Start, Update, timers, coroutines, then the end-of-frame destroys and scene loads.</summary>
        public static void Step(float deltaTime)
        {
            // This loop never calls FixedUpdate or LateUpdate on any script, which Unity's player
            // loop does.
            Time.Advance(deltaTime);
            behaviours.RemoveAll(b => b.destroyed);
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.started && !mb.destroyed && mb.enabled && mb.go.activeInHierarchy)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && !mb.destroyed && mb.enabled && mb.go.activeInHierarchy) Call(mb, "Update");
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                foreach (Timer t in mb.timers.ToArray())
                {
                    if (mb.destroyed || Time.time < t.at || !mb.timers.Contains(t)) continue;
                    if (t.repeat > 0) t.at += t.repeat; else mb.timers.Remove(t);
                    Call(mb, t.method);
                }
                foreach (Coroutine c in mb.coroutines.ToArray())
                    if (!c.done && c.frame != Time.frameCount && !Waiting(c)) Advance(c);
            }
            Input.EndFrame();
            foreach (Object o in destroyQueue.ToArray()) Guard(() => DestroyImmediateIfAlive(o));
            destroyQueue.Clear();
            if (pendingScene != null) LoadNow();
        }

        /// <summary>Sends a message to every live script, as Unity sends the application's pause and quit.</summary>
        public static void Broadcast(string method, object value)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed) CallByName(mb, method, value);
        }

        static void DestroyImmediateIfAlive(Object o) { if (o) o.DestroyNow(); }

        internal static AsyncOperation LoadScene(string name)
        {
            pendingScene = name;
            pendingOperation = new AsyncOperation();
            return pendingOperation;
        }

        static void LoadNow()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject root in roots.ToArray())
                if (!keptRoots.Contains(root)) root.DestroyNow();
            if (Scenes.TryGetValue(name, out Action build))
            {
                BeginScene();
                build();
                EndScene();
                Debug.Log("Scene loaded: " + name);
            }
            else Debug.LogError("Scene '" + name + "' couldn't be loaded");
            pendingOperation.isDone = true;
        }

        public static IEnumerable<GameObject> Roots { get { return roots.ToArray(); } }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        Vector3 lp;
        Quaternion lr = Quaternion.identity;
        Vector3 ls = Vector3.one;

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }

        public Vector3 lossyScale { get { return parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls); } }
        public Quaternion rotation
        {
            get { return parentT == null ? lr : parentT.rotation * lr; }
            set { lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }
        public Vector3 position
        {
            get { return parentT == null ? lp : parentT.TransformPoint(lp); }
            set { lp = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 q = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(q.x / s.x, q.y / s.y, q.z / s.z);
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public void Rotate(Vector3 euler) { lr = lr * Quaternion.Euler(euler); }

        /// <summary>Setting the parent keeps the world position and rotation, as Unity's does.</summary>
        public Transform parent { get { return parentT; } set { SetParent(value, true); } }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            bool was = gameObject.activeInHierarchy;
            if (parentT != null) parentT.children.Remove(this); else Engine.roots.Remove(go);
            parentT = p;
            if (p != null) p.children.Add(this); else Engine.roots.Add(go);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(ws.x / ps.x, ws.y / ps.y, ws.z / ps.z);
            }
            bool now = gameObject.activeInHierarchy;
            if (!was && now) Engine.Activate(go);
            else if (was && !now) Engine.Deactivate(go);
        }

        public Transform root { get { return parentT == null ? this : parentT.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int i) { return children[i]; }
        public Transform FindChild(string n) { return Find(n); }
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform hit = null;
                foreach (Transform c in t.children) if (c.name == part) { hit = c; break; }
                if (hit == null) return null;
                t = hit;
            }
            return t;
        }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The scene is built at the end of the current Engine.Step from the builder registered in
        /// Engine.Scenes under that name; in Unity the load can span several frames and uses the
        /// scenes in the build.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.LoadScene(sceneName); }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Unity's own UI is not used by the scripts; the namespace is imported once.</summary>
    public class Selectable : Behaviour { }
}
