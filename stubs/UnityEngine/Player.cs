// Stand-in for the engine player's loop (UnityEngine): the scene's objects, their messages (Awake,
// OnEnable, Start, Update, LateUpdate, OnGUI, OnDisable, OnDestroy, OnApplicationPause), coroutines, Invoke, destroy at
// the end of the frame, Instantiate and scene loading. The host and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        public const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly HashSet<GameObject> keptRoots = new HashSet<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly List<(Object target, float time)> delayedDestroys = new List<(Object, float)>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static string pendingScene;

        /// <summary>Hooks that run once a frame after the coroutines (the tween library's update).</summary>
        internal static event Action<float> FrameUpdate;

        /// <summary>Set when the game asks to quit.</summary>
        public static bool QuitRequested { get; internal set; }

        internal static int FrameCount { get; private set; }

        /// <summary>The scene's root objects, in order.</summary>
        public static IReadOnlyList<GameObject> Roots { get { return roots.Where(r => !r.destroyed).ToList(); } }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        /// <summary>Clears every object, scene and timer; tests start from here.</summary>
        internal static void Reset()
        {
            foreach (GameObject go in roots.ToArray()) DestroyNow(go);
            roots.Clear(); keptRoots.Clear(); coroutines.Clear(); invokes.Clear();
            destroyQueue.Clear(); delayedDestroys.Clear(); scenes.Clear(); pendingScene = null;
            SceneManagement.SceneManager.Reset();
            Input.Reset();
            Time.Reset();
            PlayerPrefs.Reset();
            QuitRequested = false;
            FrameCount = 0;
            FrameReset?.Invoke();
        }

        internal static event Action FrameReset;

        public static void LoadFirstScene(string name)
        {
            pendingScene = name;
            LoadPendingScene();
        }

        /// <summary>Runs frames until the given game time has passed.</summary>
        public static void Advance(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }

        /// <summary>
        /// Every frame here lasts exactly FrameTime and FixedUpdate is never sent, whereas Unity
        /// varies the frame length and calls FixedUpdate on its own fixed timestep.
        /// </summary>
        public static void Step()
        {
            FrameCount++;
            Time.Tick(FrameTime);
            foreach (Behaviour b in ActiveBehaviours())
            {
                if (b.started || !b.enabled || !b.awoken || b.destroyed || !b.gameObject.activeInHierarchy) continue;
                b.started = true;
                object result = SendMessage(b, "Start");
                if (result is IEnumerator routine && b is MonoBehaviour mb) StartCoroutine(mb, routine, "Start");
            }
            foreach (Behaviour b in ActiveBehaviours()) if (Live(b)) SendMessage(b, "Update");
            RunInvokes();
            RunCoroutines(false);
            FrameUpdate?.Invoke(FrameTime);
            foreach (Behaviour b in ActiveBehaviours()) if (Live(b)) SendMessage(b, "LateUpdate");
            // The frame's destroys take effect after the updates, before anything is drawn.
            FinishDestroys();
            GUI.BeginFrame();
            // OnGUI runs once per frame here, while Unity calls it at least twice per frame
            // (layout and repaint) and again for each input event.
            foreach (Behaviour b in ActiveBehaviours()) if (Live(b)) SendMessage(b, "OnGUI");
            GUI.EndFrame();
            Input.EndFrame();
            RunCoroutines(true);
            FinishDestroys();
            LoadPendingScene();
        }

        private static void FinishDestroys()
        {
            foreach (var d in delayedDestroys.Where(d => d.time <= Time.time).ToList())
            {
                delayedDestroys.Remove(d);
                destroyQueue.Add(d.target);
            }
            foreach (Object o in destroyQueue.ToArray()) DestroyNow(o);
            destroyQueue.Clear();
        }

        /// <summary>The app goes to the background (true) or comes back (false): OnApplicationPause to the active objects.</summary>
        public static void Pause(bool paused)
        {
            foreach (Behaviour b in ActiveBehaviours()) if (b.awoken && !b.destroyed) SendMessage(b, "OnApplicationPause", paused);
        }

        private static bool Live(Behaviour b) { return b.enabled && b.started && !b.destroyed && b.gameObject.activeInHierarchy; }

        internal static IEnumerable<GameObject> AllObjects()
        {
            var all = new List<GameObject>();
            foreach (GameObject root in roots.ToArray()) Walk(root, all);
            return all;
        }

        private static void Walk(GameObject go, List<GameObject> all)
        {
            if (go.destroyed) return;
            all.Add(go);
            foreach (Transform child in go.transform.children.ToArray()) Walk(child.gameObject, all);
        }

        private static List<Behaviour> ActiveBehaviours()
        {
            return AllObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<Behaviour>()).ToList();
        }

        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition);
                if (found != null) break;
            }
            messages[(type, name)] = found;
            return found;
        }

        /// <summary>Calls a message by name as the engine does, logging what it throws.</summary>
        public static object SendMessage(Object target, string name, object arg = null)
        {
            MethodInfo m = FindMessage(target.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void Awaken(Component c)
        {
            if (!(c is Behaviour b) || b.destroyed) return;
            if (!b.awoken)
            {
                b.awoken = true;
                SendMessage(b, "Awake");
            }
            if (b.enabled && !b.enabledCalled && b.gameObject.activeInHierarchy) Enable(b);
        }

        // An enabled UI object is laid out, which tells it its rectangle's size.
        internal static void Enable(Behaviour b)
        {
            b.enabledCalled = true;
            SendMessage(b, "OnEnable");
            SendMessage(b, "OnRectTransformDimensionsChange");
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.enabledCalled) return;
            b.enabledCalled = false;
            SendMessage(b, "OnDisable");
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            foreach (GameObject o in Subtree(go))
            {
                if (now && !o.activeInHierarchy) continue;
                foreach (Component c in o.components.ToArray())
                {
                    if (now) Awaken(c);
                    else if (c is Behaviour b)
                    {
                        Disable(b);
                        if (b is MonoBehaviour mb) mb.StopAllCoroutines();
                    }
                }
            }
        }

        private static List<GameObject> Subtree(GameObject go)
        {
            var all = new List<GameObject>();
            Walk(go, all);
            return all;
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            if (t > 0f) delayedDestroys.Add((obj, Time.time + t));
            else if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (GameObject o in Subtree(go).AsEnumerable().Reverse())
                {
                    foreach (Component c in o.components.ToArray()) DestroyComponent(c);
                    o.destroyed = true;
                }
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                roots.Remove(go);
                keptRoots.Remove(go);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is Behaviour b)
            {
                if (b.gameObject.activeInHierarchy) Disable(b);
                if (b.awoken) SendMessage(b, "OnDestroy");
            }
            c.destroyed = true;
            coroutines.RemoveAll(r => r.owner == c);
            invokes.RemoveAll(i => i.owner == c);
        }

        // A deep copy of the object tree; references inside the copied tree point at the copies.
        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return (T)original.ShallowCopy();
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            foreach (Object o in map.Values.ToList()) if (o is Component c) Remap(c, map);
            roots.Add(copy);
            if (parent != null) copy.transform.SetParent(parent, false);
            if (copy.activeInHierarchy) foreach (GameObject o in Subtree(copy)) if (o.activeInHierarchy) foreach (Component c in o.components.ToArray()) Awaken(c);
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(true) { name = source.name + (map.Count == 0 ? "(Clone)" : ""), tag = source.tag, active = source.active };
            map[source] = copy;
            foreach (Component c in source.components)
            {
                if (c.destroyed) continue;
                var cc = (Component)c.ShallowCopy();
                if (cc is Behaviour b) { b.awoken = false; b.started = false; b.enabledCalled = false; }
                if (cc is Transform t)
                {
                    typeof(Transform).GetField("children", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(t, new List<Transform>());
                    t.parentTransform = null;
                }
                copy.Attach(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        private static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && f.Name == "children") continue;
                    object value = f.GetValue(c);
                    if (value is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
                    else if (value is Array array && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
                    {
                        var copy = (Array)array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object m)) copy.SetValue(m, i);
                        f.SetValue(c, copy);
                    }
                    else if (value is IList list && f.FieldType.IsGenericType && list.GetType().GetGenericTypeDefinition() == typeof(List<>))
                    {
                        var copy = (IList)Activator.CreateInstance(list.GetType());
                        foreach (object e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out Object m) ? m : e);
                        f.SetValue(c, copy);
                    }
                    else if (value is Events.UnityEventBase)
                    {
                        // Every UnityEvent field of the copy becomes a new empty event, so
                        // listeners set in the inspector are lost, whereas Unity's Instantiate
                        // keeps the persistent listeners.
                        f.SetValue(c, Activator.CreateInstance(value.GetType()));
                    }
                }
            }
        }

        private static void LoadPendingScene()
        {
            if (pendingScene == null) return;
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject go in roots.ToArray()) if (!keptRoots.Contains(go)) DestroyNow(go);
            // A scene that was not registered throws here, at the end of the frame, while Unity's
            // SceneManager.LoadScene only logs an error.
            if (!scenes.TryGetValue(name, out Action build)) throw new ArgumentException("Scene '" + name + "' is not registered.");
            build();
            SceneManagement.SceneManager.Loaded(name);
        }

        internal static void RequestScene(string name) { pendingScene = name; }

        // Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, methodName = methodName };
            c.stack.Push(routine);
            coroutines.Add(c);
            Resume(c);
            return c;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || !coroutines.Contains(c)) continue;
                if (c.waitingEndOfFrame != endOfFrame) continue;
                if (c.wait is WaitForSeconds w && Time.time < w.until) continue;
                if (c.wait is Coroutine other && !other.done && coroutines.Contains(other)) continue;
                Resume(c);
            }
        }

        private static void Resume(Coroutine c)
        {
            c.wait = null;
            c.waitingEndOfFrame = false;
            while (c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                    c.stack.Clear();
                    break;
                }
                if (!coroutines.Contains(c)) return;
                if (!more) { c.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                if (y is WaitForSeconds w) w.until = Time.time + w.seconds;
                c.wait = y;
                c.waitingEndOfFrame = y is WaitForEndOfFrame;
                return;
            }
            c.done = true;
            coroutines.Remove(c);
        }

        // Invoke and InvokeRepeating

        internal class Invocation
        {
            public readonly MonoBehaviour owner;
            public readonly string method;
            public float time;
            public readonly float repeat;

            public Invocation(MonoBehaviour owner, string method, float time, float repeat)
            {
                this.owner = owner; this.method = method; this.time = time; this.repeat = repeat;
            }
        }

        private static void RunInvokes()
        {
            foreach (Invocation i in invokes.OrderBy(i => i.time).ToArray())
            {
                if (i.time > Time.time + 1e-5f || !invokes.Contains(i)) continue;
                if (i.repeat >= 0f) i.time += Math.Max(i.repeat, FrameTime); else invokes.Remove(i);
                if (FindMessage(i.owner.GetType(), i.method) == null)
                    Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                else SendMessage(i.owner, i.method);
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal bool waitingEndOfFrame, done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal float until;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // Yielded, it runs as a nested enumerator: MoveNext waits while keepWaiting.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public void Reset() { }
    }

    // There is no real clock here: real time is the game time, which passes without sleeping.
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float until;

        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }

        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }

        public override bool keepWaiting { get { return !predicate(); } }
    }
}
