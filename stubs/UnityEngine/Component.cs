// Part of the plain stand-in for the Unity engine (UnityEngine), used because Unity cannot run here.
// Component, Behaviour, MonoBehaviour (coroutines included) and the reflection lookup of the
// message methods (Awake, Update, SendMessage targets...), cached per type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;
        public override string name
        {
            get => m_GameObject is null ? base.name : m_GameObject.name;
            set { if (m_GameObject is null) base.name = value; else m_GameObject.name = value; }
        }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour b) EngineHost.EnabledChanged(b);
            }
        }
        public bool isActiveAndEnabled => m_Enabled && !destroyed && m_GameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        // Lifecycle state: Awake ran, Start ran, OnEnable ran (and OnDisable not since), queued
        // for the deferred Awake of a scene load.
        internal bool m_Awoken, m_Started, m_OnEnabled, m_Queued;
        internal List<Coroutine> m_Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.FindForValue(GetType(), methodName, value != null, value);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return Coroutines.Start(this, routine);
        }
        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) Coroutines.Stop(routine);
        }
    }

    internal static class Messages
    {
        static Dictionary<(Type, string, Type), MethodInfo> s_Cache = new Dictionary<(Type, string, Type), MethodInfo>();

        // Most derived declaration first, public or not, down to (not including) MonoBehaviour.
        // argType: null for a parameterless method; otherwise the single parameter must accept it
        // (typeof(void) stands for a null value).
        static MethodInfo Find(Type type, string name, Type argType)
        {
            var key = (type, name, argType);
            if (s_Cache.TryGetValue(key, out var found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    var ps = m.GetParameters();
                    bool ok = argType == null ? ps.Length == 0
                        : ps.Length == 1 && (argType == typeof(void) ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsAssignableFrom(argType));
                    if (ok) { found = m; break; }
                }
            return s_Cache[key] = found;
        }

        internal static MethodInfo FindForValue(Type type, string name, bool hasValue, object value)
        {
            if (!hasValue) return Find(type, name, null);
            return Find(type, name, value == null ? typeof(void) : value.GetType()) ?? Find(type, name, null);
        }

        internal static object Invoke(MonoBehaviour b, MethodInfo m, object[] args)
        {
            try { return m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { EngineHost.ReportException(e); return null; }
        }

        internal static object Call(MonoBehaviour b, string name)
        {
            var m = Find(b.GetType(), name, null);
            return m == null ? null : Invoke(b, m, null);
        }

        internal static void Call(MonoBehaviour b, string name, bool arg)
        {
            var m = Find(b.GetType(), name, typeof(bool));
            if (m != null) Invoke(b, m, new object[] { arg });
        }
    }
}
