// Stand-in for the Unity player's main loop. Each Step is one frame: Start for behaviours that
// have not started, FixedUpdate and physics in fixed 0.02 s steps of game time, Update, due
// Invokes and coroutines, LateUpdate, OnRenderImage on the main camera, then the destroys queued
// during the frame. Also Time, Coroutine and WaitForSeconds. The host and the tests drive it
// (Step, Run) and clear the scene between games (ClearScene).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime = 0.02f;
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float resumeAt;
        internal Coroutine waitingFor;
        internal int lastStepFrame;
        internal bool done;
    }

    public static class EngineLoop
    {
        static List<GameObject> objects = new List<GameObject>();
        static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        static float fixedTimeAccumulator;
        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Runs frames of frameTime seconds until seconds of unscaled time have passed.</summary>
        public static void Run(float seconds, float frameTime = 1f / 60f)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / frameTime));
            for (int i = 0; i < frames; i++) Step(frameTime);
        }

        public static void Step(float frameTime = 1f / 60f)
        {
            // Destroys asked for between frames (by the host's input) belong to the frame before.
            ProcessDestroys();
            Time.frameCount++;
            Time.unscaledTime += frameTime;
            float scaled = frameTime * Time.timeScale;
            Time.time += scaled;

            MonoBehaviour[] frame = behaviours.ToArray();
            foreach (MonoBehaviour mb in frame)
            {
                if (IsRunning(mb) && !mb.started)
                {
                    mb.started = true;
                    object result = Send(mb, "Start");
                    if (result is IEnumerator routine) StartCoroutine(mb, routine);
                }
            }

            fixedTimeAccumulator += scaled;
            // Unity limits how much a long frame may catch up through Time.maximumDeltaTime. Here
            // every whole fixed step that fits in the frame's scaled time runs, so one long Step
            // can run many FixedUpdates.
            while (fixedTimeAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedTimeAccumulator -= Time.fixedDeltaTime;
                // In Unity, Time.time read inside FixedUpdate gives the fixed-step clock. Here it
                // has already moved to the end of the frame, so every fixed step of one frame
                // reads the same Time.time.
                Time.deltaTime = Time.fixedDeltaTime;
                SendToStarted(frame, "FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
            }

            Time.deltaTime = scaled;
            SendToStarted(frame, "Update");
            RunInvokes();
            RunCoroutines();
            SendToStarted(frame, "LateUpdate");

            Camera main = Camera.main;
            // Unity sends OnRenderImage to the scripts of each camera that renders. Here only the
            // behaviours on the object of Camera.main get it, with the same placeholder texture as
            // source and destination.
            if (main != null)
                foreach (MonoBehaviour mb in main.gameObject.components.OfType<MonoBehaviour>().ToArray())
                    if (IsRunning(mb)) Send(mb, "OnRenderImage", RenderTexture.screen, RenderTexture.screen);

            ProcessDestroys();
        }

        /// <summary>Destroys every scene object at once and resets time, as a new scene load does.</summary>
        public static void ClearScene()
        {
            // Destroying may create objects (a singleton looked up in OnDisable); those go too.
            while (objects.Count > 0)
            {
                GameObject[] all = objects.ToArray();
                objects.Clear();
                foreach (GameObject go in all) DestroyNow(go);
            }
            Resources.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            Physics.Reset();
            // A scene load in Unity leaves timeScale and the clock running as they were. Here both
            // reset, so each game starts at time zero at normal speed.
            Time.timeScale = 1f;
            Time.time = Time.unscaledTime = 0f;
            Time.frameCount = 0;
            fixedTimeAccumulator = 0f;
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return objects.Where(go => !go.destroyed && go.inScene).ToArray();
        }

        internal static IEnumerable<GameObject> ActiveObjects()
        {
            return SceneObjects().Where(go => go.activeInHierarchy);
        }

        /// <summary>Makes a hierarchy an asset: out of the scene, with no lifecycle.</summary>
        internal static void TakeOutOfScene(GameObject root)
        {
            foreach (GameObject go in root.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject))
            {
                go.inScene = false;
                go.activeState = false;
                objects.Remove(go);
                foreach (Component c in go.components) Register(c, false);
            }
        }

        internal static bool IsRunning(MonoBehaviour mb)
        {
            return mb && mb.awoken && mb.enabled && mb.gameObject.inScene && mb.gameObject.activeInHierarchy;
        }

        static void SendToStarted(MonoBehaviour[] frame, string message)
        {
            foreach (MonoBehaviour mb in frame) if (mb.started && IsRunning(mb)) Send(mb, message);
        }

        static MethodInfo FindMessage(Type type, string message)
        {
            if (messageCache.TryGetValue((type, message), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message);
            messageCache[(type, message)] = found;
            return found;
        }

        /// <summary>Calls a message method if the behaviour has one; an exception is logged, as Unity does.</summary>
        internal static object Send(MonoBehaviour mb, string message, params object[] args)
        {
            MethodInfo m = FindMessage(mb.GetType(), message);
            if (m == null) return null;
            try
            {
                return m.Invoke(mb, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void AddToScene(GameObject root)
        {
            foreach (GameObject go in root.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject))
            {
                go.inScene = true;
                objects.Add(go);
                foreach (Component c in go.components) Register(c);
            }
            RefreshActivation(root);
        }

        /// <summary>Enters a component in (or, with add false, takes it out of) the lists the loop runs over.</summary>
        static void Register(Component c, bool add = true)
        {
            if (c is MonoBehaviour mb) Enlist(behaviours, mb, add);
            if (c is Collider col) Enlist(Physics.colliders, col, add);
            if (c is Rigidbody rb) Enlist(Physics.bodies, rb, add);
            if (c is Camera cam) Enlist(Camera.all, cam, add);
        }

        static void Enlist<T>(List<T> list, T item, bool add)
        {
            if (add) list.Add(item);
            else list.Remove(item);
        }

        internal static void OnAttached(Component c)
        {
            if (!c.gameObject.inScene) return;
            Register(c);
            if (c is MonoBehaviour mb && c.gameObject.activeState) Activate(mb);
        }

        static void Activate(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb && mb.enabled && !mb.enableSent && mb.gameObject.activeState)
            {
                mb.enableSent = true;
                Send(mb, "OnEnable");
            }
        }

        static void Deactivate(MonoBehaviour mb)
        {
            // Unity does not stop a behaviour's coroutines when only the behaviour is disabled,
            // only when its object is deactivated or it is destroyed. Here RefreshEnabled with
            // enabled false also drops them.
            coroutines.RemoveAll(c => c.owner == mb);
            if (!mb.enableSent) return;
            mb.enableSent = false;
            Send(mb, "OnDisable");
        }

        /// <summary>Sends Awake/OnEnable or OnDisable where an object's active state changed.</summary>
        internal static void RefreshActivation(GameObject go)
        {
            bool now = go.inScene && !go.destroyed && go.activeInHierarchy;
            if (now != go.activeState)
            {
                go.activeState = now;
                foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (go.activeState != now) break;
                    if (now) Activate(mb);
                    else Deactivate(mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray()) RefreshActivation(child.gameObject);
        }

        internal static void RefreshEnabled(MonoBehaviour mb)
        {
            if (!mb.gameObject || !mb.gameObject.activeState) return;
            if (mb.enabled) Activate(mb);
            else Deactivate(mb);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            destroyQueue.Add((obj, Time.time + delay));
        }

        static void ProcessDestroys()
        {
            var due = destroyQueue.Where(d => d.due <= Time.time).ToList();
            destroyQueue.RemoveAll(d => d.due <= Time.time);
            foreach (var d in due) DestroyNow(d.obj);
            objects.RemoveAll(go => go.destroyed);
            behaviours.RemoveAll(mb => !mb);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                go.destroyed = true;
                go.activeState = false;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                // Unity logs an error when asked to destroy a Transform. Here the request is
                // ignored without a message.
                if (c is Transform) return;
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb && mb.awoken)
            {
                Deactivate(mb);
                Send(mb, "OnDestroy");
            }
            c.destroyed = true;
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float delay)
        {
            invokes.Add((mb, method, Time.time + delay));
        }

        static void RunInvokes()
        {
            foreach (var inv in invokes.Where(i => i.due <= Time.time).ToArray())
            {
                invokes.Remove(inv);
                if (inv.owner && inv.owner.gameObject.activeInHierarchy) Send(inv.owner, inv.method);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            StepCoroutine(co);
            return co;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (co.lastStepFrame == Time.frameCount || co.resumeAt > Time.time) continue;
                if (co.waitingFor != null && !co.waitingFor.done) continue;
                StepCoroutine(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>Runs the coroutine to its next yield; a yielded IEnumerator runs nested at once.</summary>
        static void StepCoroutine(Coroutine co)
        {
            co.lastStepFrame = Time.frameCount;
            co.waitingFor = null;
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (!more) { co.stack.Pop(); continue; }
                object current = top.Current;
                if (current is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (current is WaitForSeconds wait) co.resumeAt = Time.time + wait.seconds;
                if (current is Coroutine other) co.waitingFor = other;
                return;
            }
            co.done = true;
        }
    }
}
