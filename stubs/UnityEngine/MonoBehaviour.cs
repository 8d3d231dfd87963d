// Stand-in for the Unity engine: MonoBehaviour with coroutines and Invoke, and the yield instructions.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator inRoutine)
        {
            Coroutine coroutine = new Coroutine(this, inRoutine);
            Runtime.Coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        /// <summary>
        /// As in Unity, only a coroutine started by its method's name stops by name; these scripts
        /// start theirs from an IEnumerator, so nothing stops here.
        /// </summary>
        public void StopCoroutine(string inMethodName)
        {
        }

        public void Invoke(string inMethodName, float inDelay)
        {
            Runtime.Invokes.Add((this, inMethodName, Runtime.Time + inDelay));
        }

        public void CancelInvoke()
        {
            Runtime.Invokes.RemoveAll(i => ReferenceEquals(i.Owner, this));
        }

        public static void print(object inMessage)
        {
            Debug.Log(inMessage);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float inSeconds)
        {
            Seconds = inSeconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        private readonly IEnumerator _Routine;
        private double _ResumeAt;
        private object _Waiting;
        internal bool Done;
        internal readonly int StartedFrame;

        internal Coroutine(MonoBehaviour inOwner, IEnumerator inRoutine)
        {
            Owner = inOwner;
            _Routine = inRoutine;
            StartedFrame = Runtime.Frame;
        }

        /// <summary>
        /// True when what the routine yielded is over and it may run on.
        /// </summary>
        internal bool Ready(bool inEndOfFrame)
        {
            if (_Waiting is WaitForEndOfFrame)
            {
                return inEndOfFrame;
            }
            if (inEndOfFrame)
            {
                return false;
            }
            if (_Waiting is WaitForSeconds)
            {
                return Runtime.Time >= _ResumeAt - 1e-6;
            }
            if (_Waiting is AsyncOperation operation)
            {
                return operation.isDone;
            }
            if (_Waiting is Coroutine inner)
            {
                return inner.Done;
            }
            return true;
        }

        /// <summary>
        /// Runs the routine to its next yield; an exception ends it and is logged, as in Unity.
        /// </summary>
        internal void Step()
        {
            bool more;
            try
            {
                more = _Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                Done = true;
                return;
            }
            _Waiting = _Routine.Current;
            if (_Waiting is IEnumerator nested)
            {
                _Waiting = Owner.StartCoroutine(nested);
            }
            if (_Waiting is WaitForSeconds wait)
            {
                _ResumeAt = Runtime.Time + wait.Seconds;
            }
        }
    }
}
