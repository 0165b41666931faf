// Stand-in for UnityEngine.MonoBehaviour and ScriptableObject: script base classes, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Hosting;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) { return Scheduler.Start(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Messages.Find(GetType(), methodName, value != null);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
            return Scheduler.Start(this, routine, methodName);
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.m_Owner == this) Scheduler.Stop(routine); }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in m_Coroutines.ToArray()) if (c.m_Root == routine) Scheduler.Stop(c); }
        public void StopCoroutine(string methodName) { foreach (var c in m_Coroutines.ToArray()) if (c.m_Name == methodName) Scheduler.Stop(c); }
        public void StopAllCoroutines() { foreach (var c in m_Coroutines.ToArray()) Scheduler.Stop(c); }

        /// <summary>
        /// Only Invoke is offered here. Unity's MonoBehaviour also has InvokeRepeating,
        /// CancelInvoke and IsInvoking, which this stub lacks.
        /// </summary>
        public void Invoke(string methodName, float time) { Scheduler.AddInvoke(this, methodName, time); }

        public static void print(object message) { Debug.Log(message); }
    }

    public partial class ScriptableObject : Object
    {
        internal bool m_Awoken;

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Cloner.Create(type);
            World.AwakeAsset(so);
            return so;
        }
    }
}
