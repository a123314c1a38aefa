// Stand-in for the engine's player loop: the host's driver (not engine API; Unity is not on this machine)
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    /// <summary>
    /// Runs frames of 1/30 s of game time as fast as the machine goes, sending the messages in the
    /// engine's order, and takes the host's settings and input.
    /// </summary>
    public static class Engine
    {
        /// <summary>
        /// Each frame adds exactly this much game time, however long the frame really took. In
        /// Unity, by contrast, Time.deltaTime follows the real time between frames.
        /// </summary>
        public const float FrameTime = 1f / 30f;
        public const float FixedTime = 0.02f;

        // Settings read by Application and Screen.
        public static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "StandIn", "PersistentData");
        public static string StreamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string Version = "1.0";
        /// <summary>
        /// The screen size stays at these values until the host changes them. In Unity, by
        /// contrast, Screen.width and Screen.height report the actual display or window.
        /// </summary>
        public static int ScreenWidth = 1080;
        public static int ScreenHeight = 1920;

        // Where Debug.Log and LogError write.
        public static TextWriter Log = Console.Out;

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Invocation> invokes = new List<Invocation>();
        internal static List<Object> toDestroy = new List<Object>();
        internal static List<Task> pendingTasks = new List<Task>();
        static HashSet<(MonoBehaviour, Collider, Collider)> touching = new HashSet<(MonoBehaviour, Collider, Collider)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static int frame;
        internal static double time;
        internal static float deltaTime = FrameTime;
        static double fixedDue;
        static bool inStep;
        static bool pastEndOfFrame;

        // Input: set by the host for the next frame, read during it.
        static Dictionary<string, float> nextAxes = new Dictionary<string, float>();
        static HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
        static Vector2? nextClick;
        internal static Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static Vector2? click;

        internal class Invocation
        {
            public MonoBehaviour owner;
            public MethodInfo method;
            public double due;
        }

        // Every live scene object: not prefabs, not destroyed.
        public static IEnumerable<GameObject> SceneObjects => objects.FindAll(o => !o.destroyed && !IsAsset(o));

        public static void SetAxis(string name, float value) => nextAxes[name] = value;

        public static void PressKey(KeyCode key) => nextKeys.Add(key);

        // A click in GUI coordinates (from the top left of the screen), for the OnGUI buttons.
        public static void Click(float x, float y) => nextClick = new Vector2(x, y);

        // Marks a hierarchy as an asset: in no scene, it gets no messages; its copies are live.
        public static void MakePrefab(GameObject go)
        {
            go.asset = true;
            Refresh(go);
        }

        // Destroys everything and starts time again.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            objects.Clear();
            pendingStart.Clear();
            coroutines.Clear();
            invokes.Clear();
            toDestroy.Clear();
            pendingTasks.Clear();
            touching.Clear();
            nextAxes.Clear();
            nextKeys.Clear();
            nextClick = null;
            axes.Clear();
            keys.Clear();
            click = null;
            frame = 0;
            time = 0;
            fixedDue = 0;
            deltaTime = FrameTime;
        }

        // Frames until that much game time has passed.
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        /// <summary>
        /// One frame: Start, the fixed steps (FixedUpdate and the trigger pass), Invoke timers,
        /// Update, coroutines, LateUpdate, OnGUI, end-of-frame coroutines, then the destroyed
        /// objects go and pending web requests finish.
        /// </summary>
        public static void Step()
        {
            // The frame blocks here until every pending task has finished. In Unity, by contrast,
            // a web request completes in the background while later frames keep running.
            WaitForTasks();
            inStep = true;
            pastEndOfFrame = false;
            frame++;
            time = frame * (double)FrameTime;
            axes = nextAxes;
            // Host input applies to this one frame only and is cleared at its end. In Unity, by
            // contrast, a key or axis keeps its value for as long as the device holds it.
            keys = nextKeys;
            click = nextClick;
            nextAxes = new Dictionary<string, float>();
            nextKeys = new HashSet<KeyCode>();
            nextClick = null;

            RunStarts();
            while (fixedDue + FixedTime <= time + 1e-6)
            {
                fixedDue += FixedTime;
                deltaTime = FixedTime;
                Broadcast("FixedUpdate");
                TriggerPass();
            }
            deltaTime = FrameTime;
            RunInvokes();
            Broadcast("Update");
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && !(c.waitFor is WaitForEndOfFrame) && Ready(c))
                {
                    Advance(c);
                }
            }
            Broadcast("LateUpdate");
            // OnGUI is sent once a frame here. Unity calls it at least twice a frame, for layout
            // and for repaint, and once more for each input event.
            Broadcast("OnGUI");
            pastEndOfFrame = true;
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && c.waitFor is WaitForEndOfFrame && c.endOfFrame <= frame)
                {
                    Advance(c);
                }
            }
            while (toDestroy.Count > 0)
            {
                Object[] list = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (Object o in list)
                {
                    DestroyNow(o);
                }
            }
            WaitForTasks();
            axes.Clear();
            keys.Clear();
            click = null;
            inStep = false;
        }

        static void WaitForTasks()
        {
            while (pendingTasks.Count > 0)
            {
                Task[] tasks = pendingTasks.ToArray();
                pendingTasks.Clear();
                foreach (Task t in tasks)
                {
                    // Waits without raising the task's own failure; the operation reports it.
                    ((IAsyncResult)t).AsyncWaitHandle.WaitOne();
                }
            }
        }

        static bool IsAsset(GameObject go) => go.asset || (go.transform.parent != null && IsAsset(go.transform.parent.gameObject));

        // ---- messages ----

        // The method of that name and parameter count on the type or its bases, private ones included.
        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            if (methods.TryGetValue((type, name, parameters), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == parameters)
                    {
                        found = m;
                        break;
                    }
                }
            }
            methods[(type, name, parameters)] = found;
            return found;
        }

        // Calls the method; an exception is logged and the frame goes on, as in the engine.
        static void Call(MonoBehaviour target, MethodInfo method, params object[] args)
        {
            try
            {
                if (method.Invoke(target, args) is IEnumerator routine)
                {
                    target.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        static void Send(MonoBehaviour target, string message)
        {
            MethodInfo method = FindMethod(target.GetType(), message, 0);
            if (method != null)
            {
                Call(target, method);
            }
        }

        // Sends a per-frame message to every started, enabled behaviour on an active object.
        static void Broadcast(string message)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.activated)
                {
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour b && b.started && b.onEnabled && !b.destroyed)
                    {
                        MethodInfo method = FindMethod(b.GetType(), message, 0);
                        if (method != null)
                        {
                            Call(b, method);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Brings an object (and its children) in line with whether it is active in a scene:
        /// Awake and OnEnable when it becomes so, OnDisable and its coroutines stopped when not.
        /// </summary>
        internal static void Refresh(GameObject go)
        {
            bool now = go.LiveActive;
            if (now == go.activated)
            {
                return;
            }
            go.activated = now;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour b) || b.destroyed)
                {
                    continue;
                }
                if (now)
                {
                    if (!go.activated)
                    {
                        break;
                    }
                    Awaken(b);
                }
                else
                {
                    Disable(b);
                    StopCoroutines(b);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        // Awake once, then OnEnable if enabled; Start is queued for the next frame.
        internal static void Awaken(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.onEnabled && !b.destroyed && b.gameObject.activated)
            {
                b.onEnabled = true;
                Send(b, "OnEnable");
                if (!b.started && !b.startQueued)
                {
                    b.startQueued = true;
                    pendingStart.Add(b);
                }
            }
        }

        static void Disable(MonoBehaviour b)
        {
            if (b.onEnabled)
            {
                b.onEnabled = false;
                Send(b, "OnDisable");
            }
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            if (!b.awoken || b.destroyed || !b.gameObject.activated)
            {
                return;
            }
            if (b.enabled)
            {
                Awaken(b);
            }
            else
            {
                Disable(b);
            }
        }

        static void RunStarts()
        {
            MonoBehaviour[] list = pendingStart.ToArray();
            pendingStart.Clear();
            foreach (MonoBehaviour b in list)
            {
                b.startQueued = false;
                if (!b.started && b.onEnabled && !b.destroyed)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed)
            {
                return;
            }
            if (o is GameObject go)
            {
                go.destroying = true;
                Refresh(go);
                go.transform.Attach(null);
                MarkDestroyed(go);
            }
            else if (o is Component c)
            {
                if (c is Transform)
                {
                    Debug.LogError("A Transform goes only with its GameObject: destroy that instead.");
                    return;
                }
                if (c is MonoBehaviour b)
                {
                    Disable(b);
                    EndBehaviour(b);
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else
            {
                o.destroyed = true;
            }
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour b)
                {
                    EndBehaviour(b);
                }
                c.destroyed = true;
            }
            foreach (Transform child in go.transform.children)
            {
                MarkDestroyed(child.gameObject);
            }
        }

        // OnDestroy (as in Unity, only to behaviours that woke), then no more coroutines or invokes.
        static void EndBehaviour(MonoBehaviour b)
        {
            if (b.awoken)
            {
                Send(b, "OnDestroy");
            }
            StopCoroutines(b);
            invokes.RemoveAll(i => ReferenceEquals(i.owner, b));
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string name, float delay)
        {
            MethodInfo method = FindMethod(owner.GetType(), name, 0);
            if (method == null)
            {
                Debug.LogError("Invoke: " + owner.GetType().Name + " has no method " + name + ".");
                return;
            }
            invokes.Add(new Invocation { owner = owner, method = method, due = time + delay });
        }

        // The due calls in order of time; one cancelled by an earlier call does not run.
        static void RunInvokes()
        {
            List<Invocation> due = invokes.FindAll(i => i.due <= time + 1e-5);
            due.Sort((a, b) => a.due.CompareTo(b.due));
            foreach (Invocation i in due)
            {
                if (invokes.Remove(i) && !i.owner.destroyed)
                {
                    Call(i.owner, i.method);
                }
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.LiveActive)
            {
                Debug.LogError("StartCoroutine on " + owner.name + ", which is not active in the hierarchy: not started.");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutine(Coroutine c)
        {
            if (c != null && !c.done)
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (ReferenceEquals(c.owner, owner))
                {
                    StopCoroutine(c);
                }
            }
        }

        // Runs the body to its next yield and notes what it waits for.
        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                bool more;
                try
                {
                    more = c.routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (c.done)
                {
                    return;
                }
                if (!more)
                {
                    Finish(c);
                    return;
                }
                object y = c.routine.Current;
                c.waitFor = y;
                c.yieldFrame = frame;
                if (y is WaitForSeconds w)
                {
                    c.resumeTime = time + w.seconds;
                }
                else if (y is WaitForEndOfFrame)
                {
                    c.endOfFrame = inStep && !pastEndOfFrame ? frame : frame + 1;
                }
                else if (y is IEnumerator nested)
                {
                    Coroutine child = StartCoroutine(c.owner, nested);
                    c.waitFor = child;
                    if (child == null || child.done)
                    {
                        continue;
                    }
                }
                return;
            }
        }

        // Ends a coroutine and resumes those that waited for it.
        static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
            foreach (Coroutine waiting in coroutines.ToArray())
            {
                if (!waiting.done && waiting.waitFor == c)
                {
                    Advance(waiting);
                }
            }
        }

        static bool Ready(Coroutine c)
        {
            switch (c.waitFor)
            {
                case WaitForSeconds _:
                    return c.yieldFrame < frame && time >= c.resumeTime - 1e-5;
                // Not before the next frame, so a run does not hang on how fast a reply comes.
                case AsyncOperation op:
                    return c.yieldFrame < frame && op.isDone;
                case CustomYieldInstruction custom:
                    return c.yieldFrame < frame && !custom.keepWaiting;
                case Coroutine other:
                    return other.done;
                default:
                    return c.yieldFrame < frame;
            }
        }

        // ---- physics ----

        internal static List<Collider> LiveColliders()
        {
            var found = new List<Collider>();
            foreach (GameObject go in objects)
            {
                if (go.activated)
                {
                    foreach (Component c in go.components)
                    {
                        if (c is Collider col && col.enabled)
                        {
                            found.Add(col);
                        }
                    }
                }
            }
            return found;
        }

        static bool Touchable(Collider c) => c.enabled && !c.destroyed && c.gameObject.activated;

        /// <summary>
        /// Each behaviour with OnTriggerEnter/OnTriggerStay tests its own object's colliders against
        /// every other object's by world bounds: Enter when a pair starts touching, Stay after.
        /// </summary>
        static void TriggerPass()
        {
            List<Collider> all = LiveColliders();
            var bounds = new Bounds[all.Count];
            for (int i = 0; i < all.Count; i++)
            {
                bounds[i] = all[i].bounds;
            }
            var now = new HashSet<(MonoBehaviour, Collider, Collider)>();
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.activated)
                {
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is MonoBehaviour b) || !b.onEnabled || b.destroyed)
                    {
                        continue;
                    }
                    MethodInfo enter = FindMethod(b.GetType(), "OnTriggerEnter", 1);
                    MethodInfo stay = FindMethod(b.GetType(), "OnTriggerStay", 1);
                    if (enter == null && stay == null)
                    {
                        continue;
                    }
                    foreach (Collider own in go.GetComponents<Collider>())
                    {
                        Bounds ownBounds = own.bounds;
                        for (int i = 0; i < all.Count; i++)
                        {
                            Collider other = all[i];
                            // Overlap here is only a test of axis-aligned world bounds between any
                            // enabled colliders, with no Rigidbody or trigger flag needed. Unity,
                            // by contrast, tests the collider shapes and sends trigger messages
                            // only when a Rigidbody and a trigger collider are involved.
                            if (other.gameObject == go || !b.onEnabled || !Touchable(own) || !Touchable(other)
                                || !ownBounds.Intersects(bounds[i]))
                            {
                                continue;
                            }
                            var key = (b, own, other);
                            now.Add(key);
                            MethodInfo method = touching.Contains(key) ? stay : enter;
                            if (method != null)
                            {
                                Call(b, method, other);
                                // The call may have moved or scaled it.
                                ownBounds = own.bounds;
                            }
                        }
                    }
                }
            }
            // A pair that stopped touching just drops out of the set, and OnTriggerExit is never
            // sent, unlike in Unity.
            touching = now;
        }
    }
}
