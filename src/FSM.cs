/*
 * Runs states for an owner object. Each state's Enter or Update can return a next state, and null
 * means stay. ChangeState exits the old state, enters the new one, and follows any state returned
 * by Enter at once. Stop drops the current state without calling Exit.
 */
using System;

public class FSM<SELF> {
    public class State {
        public virtual FSM<SELF>.State Enter(SELF self) { return null;  }
        public virtual FSM<SELF>.State Update(SELF self) { return null; }
        public virtual void Exit(SELF self) {  }

        /// <summary>
        /// Throws unless a state overrides it.
        /// </summary>
        public virtual string name() {
            throw new Exception("Unimplemented");
        }
    }

    private State state;

    public State runningState {
        get { return state;  }
    }

    public void Run(SELF self, State initialState)
    {
        ChangeState(self, initialState);
    }

    public void Stop() {
        state = null;
    }

    public void Update(SELF self) {
        if (state == null)
            return;

        var nextState = state.Update(self);
        ChangeState(self, nextState);
    }

    /// <summary>
    /// Redirects from Enter recurse once per hop with no depth limit.
    /// </summary>
    public void ChangeState(SELF self, State nextState) {
        if (nextState == null)
            return;

        if (state != null) {
            state.Exit(self);
        }
        state = nextState;

        var transitionState = state.Enter(self);
        if (transitionState != null) {
            ChangeState(self, transitionState);
        }
    }
}
