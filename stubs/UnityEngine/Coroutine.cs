// Part of the plain stand-in for the Unity engine (UnityEngine), used because Unity cannot run here.
// Coroutines and what they can yield; the frame loop in EngineHost resumes them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        bool m_Done;
        public bool isDone => m_Done;
        internal void Complete() => m_Done = true;
    }

    /// <summary>
    /// Only keepWaiting is modelled: this stub does not implement IEnumerator, unlike Unity's
    /// CustomYieldInstruction, so an instance can be yielded but cannot be enumerated or passed to
    /// StartCoroutine.
    /// </summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal object wait;      // what the routine last yielded
        internal int waitFrame;    // Time.frameCount when it yielded
        internal double waitUntil; // for WaitForSeconds
    }

    internal static class Coroutines
    {
        static List<Coroutine> s_All = new List<Coroutine>();

        // Runs the body at once up to its first yield, as Unity does.
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            s_All.Add(co);
            owner.m_Coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (true)
            {
                bool more;
                try { more = co.routine.MoveNext(); }
                catch (Exception e) { EngineHost.ReportException(e); more = false; }
                if (co.done) return;
                if (!more) { Finish(co, true); return; }
                object y = co.routine.Current;
                co.wait = y;
                co.waitFrame = Time.frameCount;
                switch (y)
                {
                    case WaitForSeconds w:
                        co.waitUntil = Time.s_Time + w.m_Seconds;
                        return;
                    case Coroutine c:
                        if (c.done) continue;
                        return;
                    default:
                        return;
                }
            }
        }

        static void Finish(Coroutine co, bool resumeWaiters)
        {
            co.done = true;
            s_All.Remove(co);
            co.owner.m_Coroutines.Remove(co);
            if (!resumeWaiters) return;
            // A coroutine waiting on this one goes on at once.
            foreach (var w in s_All.ToArray())
                if (!w.done && w.wait == co) Step(w);
        }

        internal static void Stop(Coroutine co)
        {
            if (!co.done) Finish(co, true);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in owner.m_Coroutines.ToArray()) Finish(co, false);
        }

        internal static void ResumeFixed()
        {
            foreach (var co in s_All.ToArray())
                if (!co.done && co.wait is WaitForFixedUpdate && co.waitFrame < Time.frameCount) Step(co);
        }

        internal static void ResumeAfterUpdate()
        {
            foreach (var co in s_All.ToArray())
                if (!co.done && co.waitFrame < Time.frameCount && Ready(co)) Step(co);
        }

        static bool Ready(Coroutine co)
        {
            switch (co.wait)
            {
                case WaitForSeconds _: return Time.s_Time + 1e-5 >= co.waitUntil;
                case WaitForFixedUpdate _: return false;
                case AsyncOperation op: return op.isDone;
                case Coroutine c: return c.done;
                case CustomYieldInstruction cy:
                    try { return !cy.keepWaiting; }
                    catch (Exception e) { EngineHost.ReportException(e); return true; }
                // A yielded IEnumerator lands here and only waits one frame in this stub, unlike
                // Unity, which runs a yielded IEnumerator as a nested coroutine and resumes the
                // caller when it ends.
                default: return true;
            }
        }
    }
}
