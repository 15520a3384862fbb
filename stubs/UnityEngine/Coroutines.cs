// Stand-in for the game engine's API: coroutines and their yield instructions (null, WaitForSeconds,
// WaitUntil/CustomYieldInstruction, WaitForFixedUpdate, nested IEnumerator/Coroutine, AsyncOperation).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        internal object wait;
        internal double until;
        internal int frame;
        internal Coroutine waiter;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    internal static class Coroutines
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { routine = routine, owner = owner };
            running.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in running) if (co.owner == (object)owner) co.done = true;
        }

        internal static void Clear()
        {
            foreach (var co in running) co.done = true;
            running.Clear();
        }

        private static void Advance(Coroutine co)
        {
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (co.done) return;
            if (!more)
            {
                co.done = true;
                var w = co.waiter;
                if (w != null && !w.done && w.wait == co) Advance(w);
                return;
            }
            co.frame = Engine.frame;
            co.wait = co.routine.Current;
            switch (co.wait)
            {
                case WaitForSeconds s: co.until = Engine.time + s.seconds; break;
                case CustomYieldInstruction _: break;
                case IEnumerator nested:
                    var child = Start(co.owner, nested);
                    if (!child.done) child.waiter = co;
                    co.wait = child;
                    break;
                case Coroutine c when !c.done: c.waiter = co; break;
            }
        }

        // One pass over the coroutines: the frame pass (fixed = false) or the pass after the physics step.
        internal static void Tick(bool fixedPass)
        {
            foreach (var co in running.ToArray())
            {
                if (co.done) continue;
                if (!Object.Alive(co.owner) || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
                bool ready;
                if (fixedPass) ready = co.wait is WaitForFixedUpdate;
                else if (co.frame >= Engine.frame || co.wait is WaitForFixedUpdate) ready = false;
                else
                {
                    try
                    {
                        ready = co.wait switch
                        {
                            WaitForSeconds _ => Engine.time + 1e-6 >= co.until,
                            CustomYieldInstruction y => !y.keepWaiting,
                            Coroutine c => c.done,
                            AsyncOperation op => op.isDone,
                            _ => true,
                        };
                    }
                    catch (Exception e) { Debug.LogException(e); co.done = true; continue; }
                }
                if (ready) Advance(co);
            }
            running.RemoveAll(c => c.done);
        }
    }
}
