// Stands in for UnityEngine.MonoBehaviour and its scheduling: coroutines (yield null, WaitForSeconds,
// WaitForSecondsRealtime, WaitForEndOfFrame, nested IEnumerator and Coroutine) and Invoke by method name.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, onEnable, started;

        /// <summary>Runs the routine now up to its first yield, then from the frame loop.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!Engine.Live(go))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            Engine.routines.Add(c);
            c.Step();
            return c;
        }

        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0); }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.invokes.Add(new Invocation { owner = this, method = methodName, due = Time.Now + time, repeat = repeatRate });
        }

        public void CancelInvoke() { Engine.invokes.RemoveAll(i => i.owner == this); }
    }

    internal sealed class Invocation
    {
        public MonoBehaviour owner;
        public string method;
        public double due;
        public float repeat;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// Unlike Unity, where this class is a CustomYieldInstruction and so an IEnumerator, here it is
    /// neither a yield instruction nor an enumerator, so Coroutine.Step finds it by its type
    /// instead of running it as a nested routine.
    /// </summary>
    public sealed class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object wait;
        int readyFrame;
        double until;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        internal bool Ready()
        {
            if (wait is WaitForEndOfFrame || Engine.endOfFrame)
                return wait is WaitForEndOfFrame && Engine.endOfFrame && Time.frameCount >= readyFrame;
            if (Time.frameCount < readyFrame) return false;
            if (wait is WaitForSeconds) return Time.Reached(until, false);
            if (wait is WaitForSecondsRealtime) return Time.Reached(until, true);
            if (wait is Coroutine c) return c.done;
            if (wait is AsyncOperation op) return op.isDone;
            return true;
        }

        // A routine waiting for this one goes on at once, in the same frame.
        void Finish()
        {
            done = true;
            foreach (var r in Engine.routines.ToArray())
                if (r.wait == this && !r.done) r.Step();
        }

        // Runs the innermost routine to its next yield; a yielded IEnumerator runs nested, a finished one hands
        // back to the routine that yielded it.
        internal void Step()
        {
            while (!done)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Engine.LogException(e); done = true; return; }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) Finish();
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator inner) { stack.Push(inner); continue; }
                wait = y;
                readyFrame = Time.frameCount + 1;
                if (y is WaitForSeconds s) until = Time.Now + s.seconds;
                else if (y is WaitForSecondsRealtime r) until = Time.UnscaledNow + r.seconds;
                else if (y is WaitForEndOfFrame && !Engine.endOfFrame) readyFrame = Time.frameCount;
                else if (y is Coroutine) readyFrame = Time.frameCount;
                return;
            }
        }
    }
}
