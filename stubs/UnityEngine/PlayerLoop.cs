// Stand-in for the Unity engine's frame (UnityEngine.LowLevel.PlayerLoop), which a host calls: Start where due,
// Update, coroutines, the continuations that async code posted to the main thread, OnGUI. An exception in any
// of them is logged and the frame goes on. Each frame adds 1/60 s times Time.timeScale.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine.LowLevel
{
    public static class PlayerLoop
    {
        internal static readonly List<Transform> roots = new List<Transform>();
        static readonly List<(IEnumerator routine, Action done)> coroutines = new List<(IEnumerator, Action)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static readonly MainThreadContext context = new MainThreadContext();
        static readonly Dictionary<IEnumerator, float> waitingUntil = new Dictionary<IEnumerator, float>();

        // An empty scene at time 0.
        public static void Reset()
        {
            roots.Clear();
            coroutines.Clear();
            waitingUntil.Clear();
            context.posted.Clear();
            Time.time = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            GUILayout.drawn.Clear();
            SynchronizationContext.SetSynchronizationContext(context);
        }

        public static void RunFrame()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            Time.deltaTime = Time.timeScale / 60f;
            Time.time += Time.deltaTime;
            Time.frameCount++;

            var behaviours = ActiveBehaviours();
            foreach (var behaviour in behaviours.Where(b => !b.started))
                if (behaviour.isActiveAndEnabled)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            foreach (var behaviour in behaviours)
                if (behaviour.isActiveAndEnabled && behaviour.started)
                    Send(behaviour, "Update");

            foreach (var coroutine in coroutines.ToList())
                if (!Step(coroutine.routine))
                {
                    coroutines.Remove(coroutine);
                    coroutine.done();
                }
            foreach (var continuation in context.TakePosted())
                Run(() => continuation.callback(continuation.state));

            GUILayout.drawn.Clear();
            // OnGUI runs once per frame here. Unity calls it at least twice per frame, for layout
            // and for repaint, and once more for each input event.
            foreach (var behaviour in ActiveBehaviours())
                if (behaviour.isActiveAndEnabled)
                    Send(behaviour, "OnGUI");
            GUILayout.clicked = null;
        }

        static List<Behaviour> ActiveBehaviours() => roots.ToList().SelectMany(r => r.gameObject.GetComponentsInChildren<Behaviour>()).ToList();

        // Calls a message such as Update, private or not, where the behaviour's class has it.
        internal static void Send(Behaviour behaviour, string message)
        {
            var key = (behaviour.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var type = key.Item1; method == null && type != null; type = type.BaseType)
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[key] = method;
            }
            // A Start that returns IEnumerator is only called here, so its body never runs. Unity
            // would run it as a coroutine.
            if (method != null)
                Run(() => method.Invoke(behaviour, null));
        }

        static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
        }

        internal static void StartCoroutine(IEnumerator routine, Action done)
        {
            if (Step(routine))
                coroutines.Add((routine, done));
            else
                done();
        }

        // Runs the coroutine to its next yield; false once it has ended. WaitForSeconds holds it until its time.
        static bool Step(IEnumerator routine)
        {
            if (waitingUntil.TryGetValue(routine, out var until) && Time.time < until)
                return true;
            waitingUntil.Remove(routine);
            if (!routine.MoveNext())
                return false;
            if (routine.Current is WaitForSeconds wait)
                waitingUntil[routine] = Time.time + wait.seconds;
            return true;
        }

        // Async continuations run on the main thread during the frame, as Unity's synchronization context does.
        class MainThreadContext : SynchronizationContext
        {
            internal readonly Queue<(SendOrPostCallback callback, object state)> posted = new Queue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback callback, object state)
            {
                lock (posted)
                    posted.Enqueue((callback, state));
            }

            internal List<(SendOrPostCallback callback, object state)> TakePosted()
            {
                lock (posted)
                {
                    var taken = posted.ToList();
                    posted.Clear();
                    return taken;
                }
            }
        }
    }
}
