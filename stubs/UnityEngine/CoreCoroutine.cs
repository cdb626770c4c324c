// Stand-in for the Unity engine's coroutines (UnityEngine): Coroutine, the yield instructions and their scheduling in the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    // Resumes once Time.time has advanced by the given seconds (scaled time).
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    // Resumes at the end of the current frame (the next frame's end when yielded at the end of a frame).
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// An empty class in this stub, so a yielded AsyncOperation falls to the one-frame wait in
    /// SetWait, whereas Unity resumes the coroutine only once the operation is done.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait
        {
            NextFrame,
            Seconds,
            EndOfFrame,
            Routine,
            Download,
        }

        internal MonoBehaviour _owner;
        internal IEnumerator _routine;
        internal string _methodName;
        internal bool _done;
        internal Wait _wait;
        internal int _frame;
        internal double _until;
        internal Coroutine _waitFor;
        internal Coroutine _child;
        internal WWW _www;

        internal Coroutine()
        {
        }
    }

    public static partial class EngineLoop
    {
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();

        // Runs the routine at once up to its first yield; null when its object is inactive.
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                return null;
            }
            if (owner._destroyed || owner._gameObject == null || !owner._gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { _owner = owner, _routine = routine, _methodName = methodName };
            _coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (!c._done && ReferenceEquals(c._owner, owner) && match(c))
                {
                    Stop(c);
                }
            }
        }

        private static void Stop(Coroutine c)
        {
            c._done = true;
            if (c._child != null && !c._child._done)
            {
                Stop(c._child);
            }
        }

        private static void Advance(Coroutine c)
        {
            if (c._done)
            {
                return;
            }
            object current;
            try
            {
                if (!c._routine.MoveNext())
                {
                    Finish(c);
                    return;
                }
                current = c._routine.Current;
            }
            catch (Exception e)
            {
                Report(e);
                Finish(c);
                return;
            }
            if (!c._done)
            {
                SetWait(c, current);
            }
        }

        // A coroutine waiting for this one resumes as soon as it ends.
        private static void Finish(Coroutine c)
        {
            c._done = true;
            foreach (Coroutine w in _coroutines.ToArray())
            {
                if (!w._done && w._wait == Coroutine.Wait.Routine && ReferenceEquals(w._waitFor, c))
                {
                    Advance(w);
                }
            }
        }

        private static void SetWait(Coroutine c, object y)
        {
            c._frame = Time.frameCount;
            c._waitFor = null;
            c._www = null;
            c._wait = Coroutine.Wait.NextFrame;
            if (y is WaitForSeconds seconds)
            {
                c._wait = Coroutine.Wait.Seconds;
                c._until = Time._time + seconds._seconds;
            }
            else if (y is WaitForEndOfFrame)
            {
                c._wait = Coroutine.Wait.EndOfFrame;
                c._frame = _beforeEndOfFrame ? Time.frameCount : Time.frameCount + 1;
            }
            else if (y is Coroutine other)
            {
                Await(c, other);
            }
            else if (y is IEnumerator nested)
            {
                c._child = StartCoroutine(c._owner, nested, null);
                Await(c, c._child);
            }
            else if (y is WWW www)
            {
                c._wait = Coroutine.Wait.Download;
                c._www = www;
            }
        }

        private static void Await(Coroutine c, Coroutine other)
        {
            if (other != null && !other._done)
            {
                c._wait = Coroutine.Wait.Routine;
                c._waitFor = other;
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (c._done || c._owner._destroyed)
                {
                    continue;
                }
                bool ready;
                switch (c._wait)
                {
                    case Coroutine.Wait.EndOfFrame:
                        ready = endOfFrame && Time.frameCount >= c._frame;
                        break;
                    case Coroutine.Wait.Seconds:
                        ready = !endOfFrame && Time.frameCount > c._frame && Time._time + 1e-5 >= c._until;
                        break;
                    case Coroutine.Wait.Download:
                        ready = !endOfFrame && Time.frameCount > c._frame && c._www.isDone;
                        break;
                    case Coroutine.Wait.Routine:
                        ready = !endOfFrame && c._waitFor._done;   // stopped rather than finished
                        break;
                    default:
                        ready = !endOfFrame && Time.frameCount > c._frame;
                        break;
                }
                if (ready)
                {
                    Advance(c);
                }
            }
        }
    }
}
