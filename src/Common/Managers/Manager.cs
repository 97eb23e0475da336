/*
 * Base class for managers. Each subclass implements Init, and the static helpers look managers up
 * through the shared ManagersContainer instance. Subclasses can also declare dependency types and
 * react to consent.
 */
using System;
using UnityEngine;

namespace Common.Managers
{
    public abstract class Manager : MonoBehaviour
    {
        public abstract void Init();

        public static T Get<T>() where T : Manager
        {
            return ManagersContainer.get.GetManager<T>();
        }

        public static Manager Get(Type managerType)
        {
            return ManagersContainer.get.GetManager(managerType);
        }

        public static bool Contains<T>() where T : Manager
        {
            return ManagersContainer.get.ContainsManager<T>();
        }

        /// <summary>
        /// The default of null means the manager declares no dependencies.
        /// </summary>
        public virtual Type[] GetDependencies()
        {
            return null;
        }

        /// <summary>
        /// Does nothing by default; subclasses override it to react to consent.
        /// </summary>
        public virtual void OnConsentSpecified(bool consentAquired)
        {
        }
    }
}
