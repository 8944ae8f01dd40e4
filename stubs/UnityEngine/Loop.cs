/*
 * Stand-in for the Unity engine, not Unity's code: the frame loop, coroutines and their yield
 * instructions, and Time. Host is the stand-in's own small entry for a host program: it runs one
 * frame (Start, Update, coroutines, then pending destroys), reports focus and tells whether
 * Application.Quit was called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Host
    {
        public static bool QuitCalled { get { return Application.quitCalled; } }

        public static void RunFrame()
        {
            Time.Advance();
            List<Behaviour> behaviours = Object.ActiveBehaviours();
            foreach (Behaviour behaviour in behaviours)
            {
                if (!behaviour.started && behaviour.enabled)
                {
                    behaviour.started = true;
                    behaviour.Send("Start");
                }
            }
            foreach (Behaviour behaviour in behaviours)
            {
                if (behaviour && behaviour.enabled && behaviour.gameObject.activeInHierarchy) behaviour.Send("Update");
            }
            Coroutine.StepAll();
            Object.ProcessDestroys();
        }

        public static void ReportFocus(bool focus)
        {
            foreach (Behaviour behaviour in Object.ActiveBehaviours()) behaviour.Send("OnApplicationFocus", focus);
        }
    }

    public static class Time
    {
        const float Step = 1f / 60f;
        static readonly Stopwatch clock = Stopwatch.StartNew();

        public static float deltaTime { get { return Step; } }
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }

        internal static void Advance()
        {
            frameCount++;
            time += Step;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        volatile bool done;

        public bool isDone { get { return done; } internal set { done = value; } }
    }

    // Yielded, it is run as a nested routine: it waits while keepWaiting is true.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting { get { return predicate(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        static readonly List<Coroutine> running = new List<Coroutine>();
        readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
        readonly Behaviour owner;
        object waitingFor;
        float resumeAt;
        bool done;

        Coroutine(Behaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            routines.Push(routine);
        }

        // Runs the routine to its first yield at once, as Unity does.
        internal static Coroutine Start(Behaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(owner, routine);
            coroutine.Step();
            if (!coroutine.done)
            {
                lock (running) running.Add(coroutine);
            }
            return coroutine;
        }

        internal static void StepAll()
        {
            List<Coroutine> now;
            lock (running) now = new List<Coroutine>(running);
            foreach (Coroutine coroutine in now)
            {
                if (!coroutine.owner) coroutine.done = true;
                else if (coroutine.Ready()) coroutine.Step();
            }
            lock (running) running.RemoveAll(coroutine => coroutine.done);
        }

        bool Ready()
        {
            Coroutine other = waitingFor as Coroutine;
            AsyncOperation operation = waitingFor as AsyncOperation;
            if (other != null) return other.done;
            if (operation != null) return operation.isDone;
            return Time.time >= resumeAt;
        }

        void Step()
        {
            try
            {
                while (routines.Count > 0)
                {
                    IEnumerator routine = routines.Peek();
                    if (!routine.MoveNext())
                    {
                        routines.Pop();
                        continue;
                    }
                    IEnumerator nested = routine.Current as IEnumerator;
                    if (nested != null)
                    {
                        routines.Push(nested);
                        continue;
                    }
                    waitingFor = routine.Current;
                    WaitForSeconds wait = waitingFor as WaitForSeconds;
                    resumeAt = wait != null ? Time.time + wait.seconds : 0;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
            done = true;
        }
    }
}
