// Part of the plain stand-in for the Unity engine (UnityEngine), used because Unity cannot run here.
// UnityEngine.Events: UnityAction<T0> and UnityEvent<T0> with runtime listeners only. Invoke calls
// a snapshot, so a listener may add or remove listeners safely. Instantiate gives a clone's event no
// listeners (as Unity drops runtime listeners).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent<T0>
    {
        List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => m_Calls.RemoveAll(c => c == call);
        public void Invoke(T0 arg0)
        {
            foreach (var call in m_Calls.ToArray()) call(arg0);
        }
    }
}
