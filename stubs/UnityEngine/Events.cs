// Stand-in for the engine's events (UnityEvent, UnityAction): runtime listeners, plus persistent calls that a scene wires and Instantiate copies.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        /// <summary>Calls set up by the scene: a target object, a method name and an optional fixed argument.</summary>
        internal readonly List<(Object target, string method, object argument)> persistent = new List<(Object, string, object)>();
        public void AddPersistentListener(Object target, string method, object argument = null) { persistent.Add((target, method, argument)); }

        protected void InvokePersistent(object[] args)
        {
            foreach (var call in persistent.ToArray())
            {
                if (call.target == null) continue;
                var callArgs = call.argument != null ? new[] { call.argument } : args;
                var method = call.target.GetType().GetMethod(call.method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                    Array.ConvertAll(callArgs, a => a == null ? typeof(object) : a.GetType()), null)
                    ?? call.target.GetType().GetMethod(call.method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                try { method.Invoke(call.target, method.GetParameters().Length == 0 ? null : callArgs); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        /// <summary>
        /// RemoveAllListeners exists here only on UnityEvent and clears just the runtime listeners;
        /// in Unity it sits on UnityEventBase, so UnityEvent&lt;T0&gt; has it too.
        /// </summary>
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (var call in listeners.ToArray()) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (var call in listeners.ToArray()) call(arg0);
        }
    }
}
