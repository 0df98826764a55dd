// Stand-in for the engine's events (UnityEngine.Events). Listeners added in code are runtime
// listeners; the ones a scene or prefab wires in the inspector are persistent calls, which the
// host adds with AddPersistentListener. Instantiate copies persistent calls (pointing them at the
// copies) and drops runtime listeners, and RemoveAllListeners leaves persistent calls in place,
// as in the engine.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        struct PersistentCall { public Object target; public MethodInfo method; public object argument; }

        readonly List<PersistentCall> m_Persistent = new List<PersistentCall>();
        protected readonly List<Delegate> m_Runtime = new List<Delegate>();

        /// <summary>Stand-in only: an inspector-wired call of a component's method, with an optional fixed argument.</summary>
        public void AddPersistentListener(Delegate call, object argument = null)
        {
            if (!(call.Target is Object target)) throw new ArgumentException("A persistent call needs a UnityEngine.Object target.");
            m_Persistent.Add(new PersistentCall { target = target, method = call.Method, argument = argument });
        }

        public void RemoveAllListeners() => m_Runtime.Clear();

        protected void InvokeAll(object[] dynamicArgs)
        {
            foreach (var call in m_Persistent.ToArray())
            {
                if (!call.target) continue;
                var parameters = call.method.GetParameters();
                object[] args = parameters.Length == 0 ? null : call.argument != null || dynamicArgs == null ? new[] { call.argument } : dynamicArgs;
                Unwrapped(() => call.method.Invoke(call.target, args));
            }
            foreach (var d in m_Runtime.ToArray()) Unwrapped(() => d.DynamicInvoke(dynamicArgs));
        }

        static void Unwrapped(Func<object> call)
        {
            try { call(); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        internal UnityEventBase Copy(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (var call in m_Persistent)
                copy.m_Persistent.Add(new PersistentCall { target = (Object)Host.Remap(call.target, map), method = call.method, argument = Host.Remap(call.argument, map) });
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => m_Runtime.Add(call);
        public void Invoke() => InvokeAll(null);
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg0) => InvokeAll(new object[] { arg0 });
    }
}
