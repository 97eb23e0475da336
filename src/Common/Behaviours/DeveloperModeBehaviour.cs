using System;
using UnityEngine;

namespace Common.Behaviours
{
    /// <summary>
    /// Developer mode switch. It starts from the Inspector value; turning it on runs the callbacks
    /// registered with AddOnActivatedCallback.
    /// </summary>
    public class DeveloperModeBehaviour : MonoBehaviourSingleton<DeveloperModeBehaviour>
    {
        [SerializeField]
        private bool developer;

        private Action onActivated;

        public bool isDeveloper
        {
            get { return developer; }
            set
            {
                bool activated = value && !developer;
                developer = value;
                if (activated && onActivated != null)
                {
                    onActivated();
                }
            }
        }

        /// <summary>
        /// Runs the callback when developer mode turns on, or at once when it is already on.
        /// </summary>
        public void AddOnActivatedCallback(Action callback)
        {
            onActivated += callback;
            if (developer)
            {
                callback();
            }
        }
    }
}
