// Stand-in for Unity's UnityEngine yield instructions (engine core): what a coroutine can wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float resumeAt;
        internal int steppedFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float waitTime;
        float until = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (until < 0f)
                    until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < until)
                    return true;
                until = -1f;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => !predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> onCompleted;
        volatile bool done;

        public bool isDone => done;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (done)
                    value(this);
                else
                    onCompleted += value;
            }
            remove { onCompleted -= value; }
        }

        internal void SetDone()
        {
            done = true;
            Action<AsyncOperation> handlers = onCompleted;
            onCompleted = null;
            handlers?.Invoke(this);
        }
    }

    // The coroutine scheduler: steps each coroutine until it yields, and resumes it once what it waits on is over.
    internal static class Coroutines
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            running.Add(co);
            Step(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner)
        {
            foreach (Coroutine co in running)
                if (ReferenceEquals(co.owner, owner))
                    co.done = true;
        }

        static void Step(Coroutine co)
        {
            co.steppedFrame = Time.frameCount;
            while (!co.done)
            {
                if (co.stack.Count == 0)
                {
                    co.done = true;
                    // A coroutine waiting on this one goes on at once, as in Unity.
                    foreach (Coroutine waiter in running.ToArray())
                        if (ReferenceEquals(waiter.wait, co) && !waiter.done && waiter.steppedFrame != Time.frameCount)
                        {
                            waiter.wait = null;
                            Step(waiter);
                        }
                    return;
                }
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.wait = y;
                if (y is WaitForSeconds w)
                    co.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.wait)
            {
                case WaitForSeconds _:
                    return Time.time >= co.resumeAt;
                case Coroutine other:
                    return other.done;
                case AsyncOperation op:
                    return op.isDone;
                default:
                    return true;
            }
        }

        internal static void RunFrame()
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (co.done || co.owner.destroyed || co.steppedFrame == Time.frameCount || !Ready(co))
                    continue;
                co.wait = null;
                Step(co);
            }
            running.RemoveAll(co => co.done || co.owner.destroyed);
        }
    }
}
