// Stand-in for Unity's UnityEngine.Events: UnityEvent with the editor's persistent calls and runtime listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class PersistentCall
    {
        public Object target;
        public string method;
    }

    public abstract class UnityEventBase
    {
        internal List<PersistentCall> persistentCalls = new List<PersistentCall>();
        internal List<Delegate> listeners = new List<Delegate>();

        /// <summary>
        /// Unity adds persistent calls only in the editor, through UnityEventTools, not through a
        /// method on the event.
        /// </summary>
        public void AddPersistentListener(Object target, string methodName)
        {
            persistentCalls.Add(new PersistentCall { target = target, method = methodName });
        }

        internal void Call(object[] args)
        {
            foreach (PersistentCall call in persistentCalls.ToArray())
            {
                if (call.target == null)
                {
                    continue;
                }
                MethodInfo m = null;
                // The method is picked by name and parameter count alone, taking the first match
                // from the target's own type up to its bases; Unity resolves a persistent call by
                // its stored argument types.
                for (Type t = call.target.GetType(); m == null && t != null; t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == call.method && x.GetParameters().Length <= args.Length);
                }
                if (m == null)
                {
                    Debug.LogError("Missing method " + call.method + " on " + call.target);
                    continue;
                }
                m.Invoke(call.target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : args, null);
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke()
        {
            Call(new object[0]);
            foreach (UnityAction a in listeners.ToArray())
            {
                a();
            }
        }
    }

    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0)
        {
            Call(new object[] { arg0 });
            foreach (UnityAction<T0> a in listeners.ToArray())
            {
                a(arg0);
            }
        }
    }
}
