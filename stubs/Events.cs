// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent): own plain code so the
// project's scripts run outside Unity. Persistent calls (the ones wired in the editor; here the
// host adds them with AddPersistentListener) run first and survive RemoveAllListeners; runtime
// listeners run after them in the order they were added. Instantiate copies the persistent calls
// (a call on an object of the copied hierarchy goes to its copy) but not the runtime listeners,
// which therefore live outside the event's fields. A listener that throws is not caught: the
// exception goes to the caller, as in Unity.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        private static readonly ConditionalWeakTable<UnityEventBase, List<Delegate>> runtimeCalls
            = new ConditionalWeakTable<UnityEventBase, List<Delegate>>();
        private protected readonly List<Delegate> persistent = new List<Delegate>();
        private protected List<Delegate> runtime => runtimeCalls.GetValue(this, _ => new List<Delegate>());

        /// <summary>Removes the listeners added from code; the persistent (editor-wired) ones stay.</summary>
        public void RemoveAllListeners() => runtime.Clear();

        /// <summary>Every call in order, persistent first; a snapshot, so changes during Invoke wait for the next one.</summary>
        private protected Delegate[] Calls()
        {
            var all = new Delegate[persistent.Count + runtime.Count];
            persistent.CopyTo(all, 0);
            runtime.CopyTo(all, persistent.Count);
            return all;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => runtime.Add(call);
        /// <summary>Host-facing: a call wired in the scene (the editor's persistent listener).</summary>
        public void AddPersistentListener(UnityAction call) => persistent.Add(call);

        public void Invoke()
        {
            foreach (var d in Calls()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => runtime.Add(call);
        /// <summary>Host-facing: a dynamic call wired in the scene (gets the event's argument).</summary>
        public void AddPersistentListener(UnityAction<T0> call) => persistent.Add(call);
        /// <summary>Host-facing: a wired call that takes no argument.</summary>
        public void AddPersistentListener(UnityAction call) => persistent.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (var d in Calls())
            {
                if (d is UnityAction<T0> a) a(arg0);
                else ((UnityAction)d)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => runtime.Add(call);
        /// <summary>Host-facing: a dynamic call wired in the scene (gets the event's arguments).</summary>
        public void AddPersistentListener(UnityAction<T0, T1> call) => persistent.Add(call);
        /// <summary>Host-facing: a wired call that takes no argument.</summary>
        public void AddPersistentListener(UnityAction call) => persistent.Add(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (var d in Calls())
            {
                if (d is UnityAction<T0, T1> a) a(arg0, arg1);
                else ((UnityAction)d)();
            }
        }
    }
}
