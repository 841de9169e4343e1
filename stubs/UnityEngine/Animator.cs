// Stand-in for Unity's Animator: a state machine of named states and transitions that the host gives (a controller is an asset); it animates nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        readonly string name;

        public AnimatorStateInfo(string name, float length, float normalizedTime)
        {
            this.name = name;
            this.length = length;
            this.normalizedTime = normalizedTime;
        }

        public float length { get; }
        // Time in the state divided by its length: past 1 the state has played through once.
        public float normalizedTime { get; }

        public bool IsName(string name) { return this.name == name || "Base Layer." + this.name == name; }
    }

    // Host set-up: AddState (the first state added is the entry state) and AddTransition. Every frame, after Update
    // and before LateUpdate, an enabled animator on an active object advances its state time, then takes the transition
    // from its current state whose trigger is set (consuming the trigger) or, once the state has played through
    // (normalizedTime >= 1), a transition given with a null trigger.
    public class Animator : Behaviour
    {
        class Transition { public string from, trigger, to; }

        static readonly List<Animator> animators = new List<Animator>();

        static Animator()
        {
            Engine.TweenUpdate += StepAll;
            Engine.ResetHooks += () => animators.Clear();
        }

        readonly Dictionary<string, float> lengths = new Dictionary<string, float>();
        readonly List<Transition> transitions = new List<Transition>();
        readonly HashSet<string> triggers = new HashSet<string>();
        string state;
        float stateTime;

        public Animator() { animators.Add(this); }

        public void AddState(string name, float length = 1f)
        {
            lengths[name] = length;
            if (state == null) state = name;
        }

        // trigger null: taken when the from-state has played through.
        public void AddTransition(string fromState, string trigger, string toState)
        {
            transitions.Add(new Transition { from = fromState, trigger = trigger, to = toState });
        }

        public void Play(string stateName)
        {
            state = stateName;
            stateTime = 0f;
        }

        public void SetTrigger(string name) { triggers.Add(name); }
        public void ResetTrigger(string name) { triggers.Remove(name); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float length = Length(state);
            return new AnimatorStateInfo(state, length, stateTime / length);
        }

        float Length(string name)
        {
            float length;
            return name != null && lengths.TryGetValue(name, out length) ? length : 1f;
        }

        static void StepAll()
        {
            animators.RemoveAll(a => a == null);
            foreach (Animator a in animators.ToArray())
                if (a.isActiveAndEnabled) a.Step(Time.deltaTime);
        }

        void Step(float dt)
        {
            stateTime += dt;
            foreach (Transition t in transitions)
            {
                if (t.from != state) continue;
                bool take = t.trigger == null ? stateTime >= Length(state) : triggers.Remove(t.trigger);
                if (!take) continue;
                Play(t.to);
                break;
            }
        }
    }
}
