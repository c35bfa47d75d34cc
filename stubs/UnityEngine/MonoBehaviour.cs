// Stand-in for Unity's MonoBehaviour: lifecycle messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable,
// OnDestroy) found by name, and coroutines. Leaves out Invoke, FixedUpdate, physics and GUI messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();

        [NonSerialized] internal bool Awoken;
        [NonSerialized] internal bool EnableCalled;
        [NonSerialized] internal bool Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Unlike Unity, which logs an error and starts nothing when the behaviour's object is
            // inactive, this stub starts and steps the coroutine whatever the object's state.
            var coroutine = new Coroutine(this, routine);
            StandIn.Coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.Finished = true;
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var coroutine in StandIn.Coroutines)
            {
                if (coroutine.Owner == this && coroutine.Routine == routine)
                {
                    coroutine.Finished = true;
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (var coroutine in StandIn.Coroutines)
            {
                if (coroutine.Owner == this)
                {
                    coroutine.Finished = true;
                }
            }
        }

        // Calls the message's method if this behaviour has one; true when it has.
        internal bool Call(string message)
        {
            var key = (GetType(), message);
            if (!_messages.TryGetValue(key, out var method))
            {
                for (var type = GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    // Only parameterless methods match, so a receiver taking one argument counts
                    // as absent here, whereas Unity's animation events and SendMessage can call a
                    // method with one parameter.
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                _messages[key] = method;
            }
            if (method == null)
            {
                return false;
            }
            try
            {
                var result = method.Invoke(this, null);
                if (result is IEnumerator routine && message == "Start")
                {
                    StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        internal override void DestroyNow()
        {
            if (EnableCalled)
            {
                EnableCalled = false;
                Call("OnDisable");
            }
            if (Awoken)
            {
                Call("OnDestroy");
            }
            StopAllCoroutines();
            StandIn.Behaviours.Remove(this);
            base.DestroyNow();
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds) => Seconds = seconds;
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal bool Finished;
        internal int SteppedFrame = -1;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _waitingFor;
        private float _resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routine = routine;
            _stack.Push(routine);
        }

        internal bool Ready
        {
            get
            {
                switch (_waitingFor)
                {
                    case WaitForSeconds _:
                        return Time.time >= _resumeTime;
                    case Coroutine other:
                        return other.Finished;
                    case AsyncOperation operation:
                        return operation.isDone;
                    default:
                        return true;
                }
            }
        }

        internal void Step()
        {
            SteppedFrame = Time.frameCount;
            while (!Finished)
            {
                bool moved;
                var top = _stack.Peek();
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finished = true;
                    return;
                }
                if (!moved)
                {
                    _stack.Pop();
                    if (_stack.Count == 0)
                    {
                        Finished = true;
                    }
                    continue;
                }
                _waitingFor = top.Current;
                if (_waitingFor is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                if (_waitingFor is WaitForSeconds wait)
                {
                    _resumeTime = Time.time + wait.Seconds;
                }
                return;
            }
        }
    }
}
