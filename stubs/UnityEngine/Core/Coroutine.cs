// Stand-ins for UnityEngine.YieldInstruction, Coroutine, WaitForSeconds and AsyncOperation, and the engine's coroutine runner.
// A coroutine runs to its first yield when started, then resumes after Update: `yield return null` the next frame,
// WaitForSeconds once scaled time has passed, a nested IEnumerator or Coroutine when that one has finished.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal string methodName;
        internal object waitingOn;
        internal int yieldFrame;
        internal double resumeTime;
        internal bool done;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class AsyncOperation : YieldInstruction { }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static void Clear()
        {
            running.Clear();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (owner.destroyed || owner.go == null || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, methodName = methodName };
            c.stack.Push(routine);
            owner.coroutines.Add(c);
            running.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            c.done = true;
            c.owner.coroutines.Remove(c);
            running.Remove(c);
        }

        internal static void StopAll(MonoBehaviour mb)
        {
            foreach (Coroutine c in mb.coroutines.ToArray()) Stop(c);
        }

        /// <summary>Resumes every coroutine whose wait is over (called once a frame, after Update).</summary>
        internal static void Tick()
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { Stop(c); continue; }
                if (Ready(c)) Step(c);
            }
        }

        static bool Ready(Coroutine c)
        {
            if (Time.frameCount <= c.yieldFrame) return false;
            object w = c.waitingOn;
            if (w is WaitForSeconds) return Time.timeD >= c.resumeTime;
            if (w is Coroutine other) return other.done;
            // Any other yielded value, an AsyncOperation included, resumes the next frame in this
            // stub. In Unity, yielding an AsyncOperation waits until the operation has finished.
            return true;
        }

        /// <summary>Runs the coroutine to its next yield.</summary>
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                Engine.messageDepth++;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop(c);
                    return;
                }
                finally
                {
                    Engine.messageDepth--;
                }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Stop(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.waitingOn = y;
                c.yieldFrame = Time.frameCount;
                if (y is WaitForSeconds wait) c.resumeTime = Time.timeD + wait.seconds;
                return;
            }
        }
    }
}
