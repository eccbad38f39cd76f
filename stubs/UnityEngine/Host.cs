// Stand-in for the Unity player loop (engine core): the host-side entry that runs frames, resets the engine and sends the quit.
// Named EngineHost, not Host, because src files import both UnityEngine and ENet (which has ENet.Host).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        sealed class FrameContext : SynchronizationContext
        {
            internal readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Current == this)
                {
                    d(state);
                    return;
                }
                using (var doneEvent = new ManualResetEventSlim())
                {
                    Post(s => { try { d(s); } finally { doneEvent.Set(); } }, state);
                    doneEvent.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }

        static readonly FrameContext context = new FrameContext();

        internal static void EnsureContext()
        {
            if (SynchronizationContext.Current != context)
                SynchronizationContext.SetSynchronizationContext(context);
        }

        public static void RunFrame(float deltaTime = 1f / 60f)
        {
            EnsureContext();
            Time.Advance(deltaTime);
            Input.BeginFrame();
            int queued = context.queue.Count;
            for (int i = 0; i < queued && context.queue.TryDequeue(out var work); i++)
            {
                try
                {
                    work.callback(work.state);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            SceneManagement.SceneManager.LoadPending();
            foreach (Component c in Engine.components.ToArray())
            {
                if (!c.live || c.started || c.destroyed || !(c is MonoBehaviour mb))
                    continue;
                c.started = true;
                if (Engine.Send(c, "Start") is IEnumerator routine)
                    mb.StartCoroutine(routine);
            }
            // No FixedUpdate pass here; Unity runs one before Update.
            Pass("Update");
            Coroutines.RunFrame();
            Pass("LateUpdate");
            Engine.FlushDestroys();
            Input.EndFrame();
        }

        // As Unity does on quitting.
        public static void Quit()
        {
            foreach (Component c in Engine.components.ToArray())
                if (c.live && !c.destroyed && c is MonoBehaviour)
                    Engine.Send(c, "OnApplicationQuit");
        }

        static void Pass(string message)
        {
            foreach (Component c in Engine.components.ToArray())
                if (c.live && c.started && !c.destroyed && c is MonoBehaviour)
                    Engine.Send(c, message);
        }

        public static void Reset()
        {
            EnsureContext();
            Engine.ResetAll();
            Coroutines.running.Clear();
            while (context.queue.TryDequeue(out _))
            {
            }
            SceneManagement.SceneManager.Clear();
            Resources.Clear();
            PlayerPrefs.DeleteAll();
            Input.Clear();
            Time.Clear();
            Random.InitState(Environment.TickCount);
            Application.Clear();
        }
    }
}
