// Stand-in for the MEC plug-in (More Effective Coroutines, MovementEffects.Timing): coroutines of
// IEnumerator<float> run each frame on scaled game time. A coroutine yields the time to wake at:
// Timing.WaitForSeconds(s) waits s seconds, a yielded 0 waits one frame. The handle that
// RunCoroutine returns, or the tag, stops it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
    public class Timing : MonoBehaviour
    {
        class Running
        {
            public IEnumerator<float> routine;
            public string tag;
            public float wakeAt;
            public int lastFrame;
        }

        static Timing instance;
        readonly List<Running> running = new List<Running>();
        float localTime;

        static Timing Instance
        {
            get
            {
                if (!instance) instance = new GameObject("Movement Effects").AddComponent<Timing>();
                return instance;
            }
        }

        /// <summary>Runs the coroutine to its first yield at once; returns it as its handle.</summary>
        public static IEnumerator<float> RunCoroutine(IEnumerator<float> coroutine, string tag = null)
        {
            var r = new Running { routine = coroutine, tag = tag };
            Instance.running.Add(r);
            Instance.Step(r);
            return coroutine;
        }

        public static float WaitForSeconds(float waitTime) { return Instance.localTime + waitTime; }

        public static int KillCoroutines(string tag)
        {
            return tag == null ? 0 : Instance.running.RemoveAll(r => r.tag == tag);
        }

        public static int KillCoroutines(IEnumerator<float> coroutine)
        {
            return coroutine == null ? 0 : Instance.running.RemoveAll(r => r.routine == coroutine);
        }

        public static int KillAllCoroutines()
        {
            int count = Instance.running.Count;
            Instance.running.Clear();
            return count;
        }

        void Update()
        {
            localTime += Time.deltaTime;
            foreach (Running r in running.ToArray())
                if (r.lastFrame != Time.frameCount && r.wakeAt <= localTime && running.Contains(r)) Step(r);
        }

        void Step(Running r)
        {
            r.lastFrame = Time.frameCount;
            bool more;
            try { more = r.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (more) r.wakeAt = r.routine.Current;
            else running.Remove(r);
        }
    }
}
