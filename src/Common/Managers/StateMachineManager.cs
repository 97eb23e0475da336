using System;
using System.Collections.Generic;
using Common.Managers.States;
using UnityEngine;

namespace Common.Managers
{
    /// <summary>
    /// Stack of states. Each State type has one configured component in the scene (on this
    /// object, its children, or elsewhere in the scene), reused on every push; a type pushed while
    /// already on the stack gets a copy of it. Only the top state
    /// is updated each frame; the states below it are frozen.
    /// Push, Set and Pop run one at a time: one asked for while another is under way (from a
    /// StartState, FreezeState, UnfreezeState or FinishState) runs right after it, in the order
    /// asked, so each state finishes its own start before the next change.
    /// </summary>
    public class StateMachineManager : Manager
    {
        private readonly Dictionary<Type, State> states = new Dictionary<Type, State>();
        private readonly List<State> stack = new List<State>();
        private readonly Queue<Action> pending = new Queue<Action>();
        private bool changing;

        /// <summary>
        /// The top of the stack, or null when it is empty.
        /// </summary>
        public State currentState
        {
            get { return stack.Count > 0 ? stack[stack.Count - 1] : null; }
        }

        public override void Init()
        {
            RegisterStates();
        }

        public bool IsCurrentStateA<T>() where T : State
        {
            return currentState is T;
        }

        public bool ContainsState(Type stateType)
        {
            return FindState(stateType) != null;
        }

        /// <summary>
        /// Freezes the current state and starts T on top of it.
        /// </summary>
        public void PushState<T>(StartParameter startParameter = null) where T : State
        {
            Run(() => Push(typeof(T), startParameter, true));
        }

        /// <summary>
        /// Replaces the top state with T: the top is finished and T started in its place. The
        /// states below stay frozen.
        /// </summary>
        public void SetState<T>(StartParameter startParameter = null) where T : State
        {
            Run(() =>
            {
                if (FindState(typeof(T)) == null)
                {
                    Debug.LogError("StateMachineManager: no " + typeof(T).Name + " state in the scene");
                    return;
                }
                if (stack.Count > 0)
                {
                    State top = currentState;
                    stack.RemoveAt(stack.Count - 1);
                    Finish(top);
                }
                Push(typeof(T), startParameter, false);
            });
        }

        /// <summary>
        /// Finishes the top state and unfreezes the one below. Nothing happens on an empty stack.
        /// </summary>
        public void PopState()
        {
            Run(() =>
            {
                if (stack.Count == 0)
                {
                    Debug.LogWarning("StateMachineManager: PopState on an empty stack");
                    return;
                }
                State top = currentState;
                stack.RemoveAt(stack.Count - 1);
                Finish(top);
                if (currentState != null)
                {
                    currentState.UnfreezeState();
                }
            });
        }

        void Update()
        {
            if (currentState != null)
            {
                currentState.UpdateState();
            }
        }

        private void Push(Type stateType, StartParameter startParameter, bool freezeTop)
        {
            State state = FindState(stateType);
            if (state == null)
            {
                Debug.LogError("StateMachineManager: no " + stateType.Name + " state in the scene");
                return;
            }
            if (stack.Contains(state))
            {
                // A state already on the stack (a popup whose button opens another popup) runs as a
                // copy of its scene object, so that each keeps its own UI and parameter.
                state = (State)Instantiate(state.gameObject, state.transform.parent).GetComponent(stateType);
            }
            if (freezeTop && currentState != null)
            {
                currentState.FreezeState();
            }
            stack.Add(state);
            state.StartState(startParameter);
        }

        /// <summary>
        /// Finishes a state taken off the stack; a copy made for a second entry of its type goes too.
        /// </summary>
        private void Finish(State state)
        {
            state.FinishState();
            if (states[state.GetType()] != state)
            {
                Destroy(state.gameObject);
            }
        }

        /// <summary>
        /// Runs the change now, or after the change under way when called from inside one. An
        /// exception in a state is logged and the remaining changes still run.
        /// </summary>
        private void Run(Action change)
        {
            pending.Enqueue(change);
            if (changing)
            {
                return;
            }

            changing = true;
            while (pending.Count > 0)
            {
                Action next = pending.Dequeue();
                try
                {
                    next();
                }
                catch (Exception e)
                {
                    Debug.LogError("StateMachineManager: " + e);
                }
            }
            changing = false;
        }

        private State FindState(Type stateType)
        {
            State state;
            if (!states.TryGetValue(stateType, out state) || state == null)
            {
                // States of a scene loaded later (or added after Init) are picked up here.
                RegisterStates();
                states.TryGetValue(stateType, out state);
            }
            return state;
        }

        private void RegisterStates()
        {
            foreach (State state in GetComponentsInChildren<State>(true))
            {
                Register(state);
            }
            foreach (State state in FindObjectsOfType<State>())
            {
                Register(state);
            }
        }

        private void Register(State state)
        {
            State known;
            if (!states.TryGetValue(state.GetType(), out known) || known == null)
            {
                states[state.GetType()] = state;
            }
        }
    }
}
