// Stand-in for UnityEngine.Events (Unity engine): UnityEvent and UnityAction, holding run-time listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    // Listeners are called in the order they were added. The list is replaced, never changed in place, so a listener
    // may add listeners while the event runs, and a field-by-field copy of the event (Instantiate) has its own.
    [Serializable]
    public abstract class UnityEventBase<TAction> where TAction : Delegate
    {
        TAction[] listeners = new TAction[0];

        public void AddListener(TAction call)
        {
            var l = new List<TAction>(listeners) { call };
            listeners = l.ToArray();
        }

        protected TAction[] Listeners() { return listeners; }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() { foreach (var l in Listeners()) l(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) { foreach (var l in Listeners()) l(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase<UnityAction<T0, T1, T2>>
    {
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (var l in Listeners()) l(arg0, arg1, arg2); }
    }
}
