using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.PendingActions
{
    /// <summary>
    /// A step of work that runs as a coroutine on its own object and is destroyed when done.
    /// Actions created from outside any action wait in one queue and run one at a time in the order
    /// they were created. An action created while another action runs is its step: it starts at
    /// once, so the creator can wait on its Coroutine. Nothing runs inside the Create call, so the
    /// caller can set the action up first.
    /// </summary>
    public abstract class PendingAction : MonoBehaviour
    {
        private static readonly List<PendingAction> Queue = new List<PendingAction>();
        private static PendingAction _running;
        private static GameObject _holder;

        private PendingAction _creator;
        private bool _queued;
        private Action<PendingAction> _onFinished;

        /// <summary>Ends when the action has finished or was stopped.</summary>
        public Coroutine Coroutine { get; private set; }

        protected virtual IEnumerator DoThings()
        {
            yield break;
        }

        /// <summary>False for work that must not wait behind queued actions, which may be waiting for it.</summary>
        protected virtual bool WaitsInQueue
        {
            get { return true; }
        }

        public static PendingAction CreateEmpty(Action<PendingAction> onFinished = null)
        {
            return CreateNew<EmptyAction>("Empty", onFinished);
        }

        public static PendingAction CreateNew(string name, Func<IEnumerator> routine)
        {
            var action = CreateNew<RoutineAction>(name);
            action.Routine = routine;
            return action;
        }

        public static PendingAction CreateNewWithGenericArg<T>(string name, Func<T, IEnumerator> func, Action<PendingAction> onFinished, T param1)
        {
            var action = CreateNew<RoutineAction>(name, onFinished);
            action.Routine = () => func(param1);
            return action;
        }

        public static PendingAction CreateNewWithGenericArg<T1, T2>(string name, Func<T1, T2, IEnumerator> func, Action<PendingAction> onFinished = null, T1 param1 = default(T1), T2 param2 = default(T2))
        {
            var action = CreateNew<RoutineAction>(name, onFinished);
            action.Routine = () => func(param1, param2);
            return action;
        }

        public static PendingAction CreateNewWithGenericArg<T1, T2, T3>(string name, Func<T1, T2, T3, IEnumerator> func, Action<PendingAction> onFinished, T1 param1, T2 param2, T3 param3)
        {
            var action = CreateNew<RoutineAction>(name, onFinished);
            action.Routine = () => func(param1, param2, param3);
            return action;
        }

        public static T CreateNew<T>(string name, Action<PendingAction> onFinished = null) where T : PendingAction
        {
            if (_holder == null)
            {
                _holder = new GameObject("PendingActions");
                DontDestroyOnLoad(_holder);
            }

            var obj = new GameObject(name);
            obj.transform.SetParent(_holder.transform, false);
            var action = obj.AddComponent<T>();
            action._onFinished = onFinished;
            action._creator = _running;
            action._queued = _running == null && action.WaitsInQueue;
            if (action._queued)
            {
                Queue.Add(action);
            }

            action.Coroutine = action.StartCoroutine(action.Run());
            return action;
        }

        /// <summary>Stops the action; its finished callback runs only when asked for.</summary>
        public void Stop(bool invokeOnFinished = false)
        {
            StopAllCoroutines();
            Queue.Remove(this);
            if (invokeOnFinished && _onFinished != null)
            {
                _onFinished(this);
            }

            Destroy(gameObject);
        }

        private IEnumerator Run()
        {
            yield return null;
            while (_queued)
            {
                Queue.RemoveAll(a => a == null);
                if (Queue[0] == this)
                {
                    break;
                }

                yield return null;
            }

            // The steps are run here rather than by the engine, so that actions created by nested
            // routines know their creator.
            var steps = new Stack<IEnumerator>();
            steps.Push(RunAs(this, DoThings));
            while (steps.Count > 0)
            {
                bool more;
                try
                {
                    more = RunAs(this, steps.Peek().MoveNext);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    yield break;
                }

                if (!more)
                {
                    steps.Pop();
                }
                else if (steps.Peek().Current is IEnumerator nested)
                {
                    steps.Push(nested);
                }
                else
                {
                    yield return steps.Peek().Current;
                }
            }

            Queue.Remove(this);
            if (_onFinished != null)
            {
                // Actions created here belong to the creator while it still runs; after it they queue.
                RunAs(_creator != null ? _creator : null, () => { _onFinished(this); return true; });
            }

            Destroy(gameObject);
        }

        private static TResult RunAs<TResult>(PendingAction running, Func<TResult> func)
        {
            var previous = _running;
            _running = running;
            try
            {
                return func();
            }
            finally
            {
                _running = previous;
            }
        }

        private class EmptyAction : PendingAction
        {
        }

        internal class RoutineAction : PendingAction
        {
            public Func<IEnumerator> Routine;

            protected override IEnumerator DoThings()
            {
                return Routine();
            }
        }
    }
}
