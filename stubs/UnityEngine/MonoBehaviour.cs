// Stand-in for the Unity engine's MonoBehaviour: the script life cycle and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> routines = new List<Coroutine>();

        internal void Wake()
        {
            if (awoken) return;
            awoken = true;
            PlayerLoop.Track(this);
            Message("Awake");
        }

        internal void Message(string name) { Messages.Invoke(this, name, null, false); }

        internal override void Teardown()
        {
            StopAllCoroutines();
            PlayerLoop.Untrack(this);
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Messages.Find(GetType(), methodName).FirstOrDefault();
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' not found on " + GetType().Name); return null; }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? new object[0] : new[] { value });
            return Begin(routine, methodName);
        }

        Coroutine Begin(IEnumerator routine, string byName)
        {
            if (destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because " + name + " is inactive");
                return null;
            }
            var c = new Coroutine(this, routine, byName);

            routines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (var c in routines.Where(r => r.startedByName == methodName).ToList()) c.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (var c in routines.ToList()) c.Stop();
        }

    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly string startedByName;
        internal bool done, finished;
        object waitingOn;
        float resumeAt;
        int yieldedFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string byName)
        {
            this.owner = owner;
            startedByName = byName;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            owner.routines.Remove(this);
        }

        internal bool WaitsForEndOfFrame { get { return waitingOn is WaitForEndOfFrame; } }

        internal bool Ready
        {
            get
            {
                if (done) return false;
                switch (waitingOn)
                {
                    case WaitForSeconds _: return Time.time >= resumeAt;
                    case WWW w: return w.isDone;
                    case Coroutine c: return c.finished;
                    default: return Time.frameCount > yieldedFrame;
                }
            }
        }

        // Runs the routine to its next yield.
        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { finished = true; Stop(); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                waitingOn = y;
                yieldedFrame = Time.frameCount;
                if (y is WaitForSeconds wait) resumeAt = Time.time + wait.seconds;
                return;
            }
        }
    }
}
