// Stand-in for Unity's UnityEngine.Events.UnityEventBase (engine not available): holds the runtime
// listeners (AddListener). There are no inspector (persistent) listeners, so an Instantiate copy of a
// component gets a fresh, empty event, as Unity drops runtime listeners on copy.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> listeners = new List<Delegate>();

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        /// <summary>Listeners as they stood when Invoke began; ones added during it wait for the next Invoke.</summary>
        internal Delegate[] Snapshot()
        {
            return listeners.ToArray();
        }
    }
}
