// Stand-in for the Unity engine (UnityEngine): coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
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

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public enum ThreadPriority
    {
        High = 4
    }

    /// <summary>Scene load started by Application.LoadLevel*Async; done once the load ran at a frame start.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool done;

        public bool isDone
        {
            get { return done; }
        }

        /// <summary>
        /// Only stored in this stub; in Unity it sets the background load's priority.
        /// </summary>
        public ThreadPriority priority { get; set; }
    }

    /// <summary>A running coroutine; yield it to wait until it finishes.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        internal MonoBehaviour owner;
        internal string methodName;
        IEnumerator routine;
        object wait;
        float resumeAt;
        int yieldFrame;
        internal bool done;

        internal enum Phase
        {
            Fixed,
            AfterUpdate,
            EndOfFrame
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            if (routine == null || !Object.Alive(owner) || !owner.gameObject.activeInHierarchy)
            {
                if (routine != null)
                {
                    Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                }
                c.done = true;
                return c;
            }
            c.Step();
            if (!c.done)
            {
                running.Add(c);
            }
            return c;
        }

        void Step()
        {
            try
            {
                if (!routine.MoveNext())
                {
                    done = true;
                    return;
                }
                wait = routine.Current;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                done = true;
                return;
            }
            yieldFrame = Time.frameCount;
            WaitForSeconds w = wait as WaitForSeconds;
            if (w != null)
            {
                resumeAt = Time.time + w.seconds;
            }
        }

        bool Ready(Phase phase)
        {
            if (wait is Coroutine)
            {
                return ((Coroutine)wait).done;
            }
            if (wait is WaitForEndOfFrame)
            {
                return phase == Phase.EndOfFrame;
            }
            if (wait is WaitForFixedUpdate)
            {
                return phase == Phase.Fixed && Time.frameCount > yieldFrame;
            }
            if (phase != Phase.AfterUpdate)
            {
                return false;
            }
            if (wait is WaitForSeconds)
            {
                return Time.frameCount > yieldFrame && Time.time >= resumeAt;
            }
            if (wait is WWW)
            {
                return ((WWW)wait).isDone;
            }
            if (wait is AsyncOperation)
            {
                return ((AsyncOperation)wait).isDone;
            }
            return Time.frameCount > yieldFrame;
        }

        internal static void Run(Phase phase)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done)
                {
                    continue;
                }
                if (!Object.Alive(c.owner) || !c.owner.gameObject.activeInHierarchy)
                {
                    c.done = true;
                }
                else if (c.Ready(phase))
                {
                    c.Step();
                }
            }
            running.RemoveAll(c => c.done);
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in running)
            {
                if (c.owner == owner && match(c))
                {
                    c.done = true;
                }
            }
            running.RemoveAll(c => c.done);
        }
    }
}
