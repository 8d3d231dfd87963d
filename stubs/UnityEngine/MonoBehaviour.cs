// Stand-in for the Unity engine: MonoBehaviour with coroutines and Invoke, and the yield instructions.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator inRoutine)
        {
            return Begin(new Coroutine(this, inRoutine));
        }

        /// <summary>
        /// Starts this behaviour's coroutine method by name, so StopCoroutine can stop it by that name.
        /// </summary>
        public Coroutine StartCoroutine(string inMethodName, object inValue = null)
        {
            MethodInfo method = GetType().GetMethod(inMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // A name with no matching method throws here. Unity instead logs an error and starts
            // no coroutine.
            return Begin(new Coroutine(this, (IEnumerator)method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { inValue }), inMethodName));
        }

        private static Coroutine Begin(Coroutine inCoroutine)
        {
            Runtime.Coroutines.Add(inCoroutine);
            inCoroutine.Step();
            return inCoroutine;
        }

        /// <summary>
        /// As in Unity, only the coroutines started by this method name stop.
        /// </summary>
        public void StopCoroutine(string inMethodName)
        {
            foreach (Coroutine coroutine in Runtime.Coroutines)
            {
                if (ReferenceEquals(coroutine.Owner, this) && coroutine.MethodName == inMethodName)
                {
                    coroutine.Done = true;
                }
            }
        }

        public void Invoke(string inMethodName, float inDelay)
        {
            Runtime.Invokes.Add((this, inMethodName, Runtime.Time + inDelay));
        }

        public void CancelInvoke()
        {
            Runtime.Invokes.RemoveAll(i => ReferenceEquals(i.Owner, this));
        }

        public bool IsInvoking(string inMethodName)
        {
            return Runtime.Invokes.Exists(i => ReferenceEquals(i.Owner, this) && i.Method == inMethodName);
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
        internal readonly string MethodName;

        internal Coroutine(MonoBehaviour inOwner, IEnumerator inRoutine, string inMethodName = null)
        {
            Owner = inOwner;
            _Routine = inRoutine;
            MethodName = inMethodName;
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
