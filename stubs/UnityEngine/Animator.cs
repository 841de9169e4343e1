// Stand-in for Unity's Animator: a state machine of named states and transitions that the host gives (a controller is an asset); it animates nothing.
using System;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        readonly string name;

        public AnimatorStateInfo(string name)
        {
            this.name = name;
        }

        public bool IsName(string name) { return this.name == name || "Base Layer." + this.name == name; }
    }

    // Host set-up: AddState (the first state added is the entry state) and AddTransition. Every frame, after Update
    // and before LateUpdate, an enabled animator on an active object advances its state time, then takes the transition
    // from its current state whose trigger is set (consuming the trigger) or, once the state has played through
    // (normalizedTime >= 1), a transition given with a null trigger.
    // Its arrays are replaced, never changed in place, so an Instantiate'd copy (field by field) has its own.
    public class Animator : Behaviour
    {
        class State { public string name; public float length; }
        class Transition { public string from, trigger, to; }

        static Animator()
        {
            Engine.AfterUpdate += StepAll;
        }

        State[] states = new State[0];
        Transition[] transitions = new Transition[0];
        string[] triggers = new string[0];
        string state;
        float stateTime;

        public void AddState(string name, float length = 1f)
        {
            states = Append(states, new State { name = name, length = length });
            if (state == null) state = name;
        }

        // trigger null: taken when the from-state has played through.
        public void AddTransition(string fromState, string trigger, string toState)
        {
            transitions = Append(transitions, new Transition { from = fromState, trigger = trigger, to = toState });
        }

        public void Play(string stateName)
        {
            state = stateName;
            stateTime = 0f;
        }

        public void SetTrigger(string name)
        {
            if (Array.IndexOf(triggers, name) < 0) triggers = Append(triggers, name);
        }

        public void ResetTrigger(string name)
        {
            triggers = Array.FindAll(triggers, t => t != name);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // layerIndex is ignored because this stub has a single layer; in Unity, each layer has
            // its own current state.
            return new AnimatorStateInfo(state);
        }

        float Length(string name)
        {
            State s = Array.Find(states, x => x.name == name);
            return s != null ? s.length : 1f;
        }

        static T[] Append<T>(T[] array, T item)
        {
            var a = new T[array.Length + 1];
            array.CopyTo(a, 0);
            a[array.Length] = item;
            return a;
        }

        static void StepAll()
        {
            foreach (Animator a in Object.FindObjectsOfType<Animator>())
                if (a.isActiveAndEnabled) a.Step(Time.deltaTime);
        }

        void Step(float dt)
        {
            stateTime += dt;
            foreach (Transition t in transitions)
            {
                if (t.from != state) continue;
                if (t.trigger == null ? stateTime < Length(state) : Array.IndexOf(triggers, t.trigger) < 0) continue;
                if (t.trigger != null) ResetTrigger(t.trigger);
                Play(t.to);
                break;
            }
        }
    }
}
