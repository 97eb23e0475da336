using System;
using System.Collections.Generic;
using UnityEngine;

namespace Common.Managers
{
    /// <summary>
    /// Holds every Manager component on this object and its children. Each manager is initialised
    /// once: all of them in Awake, and any one earlier when it is first asked for, so a manager
    /// that gets another in its Init finds it initialised. Lookups match by type or base type and
    /// answer null when there is no such manager.
    /// </summary>
    public class ManagersContainer : MonoBehaviourSingleton<ManagersContainer>
    {
        private readonly List<Manager> managers = new List<Manager>();
        private readonly HashSet<Manager> initialised = new HashSet<Manager>();
        private readonly Dictionary<Type, Manager> byType = new Dictionary<Type, Manager>();

        void Awake()
        {
            RegisterManagers();
            InitManagers();
        }

        /// <summary>
        /// Picks up managers added after Awake.
        /// </summary>
        void Start()
        {
            RegisterManagers();
            InitManagers();
        }

        public T GetManager<T>() where T : Manager
        {
            return GetManager(typeof(T)) as T;
        }

        public Manager GetManager(Type managerType)
        {
            if (managers.Count == 0)
            {
                RegisterManagers();
            }

            Manager found;
            if (!byType.TryGetValue(managerType, out found) || found == null)
            {
                found = null;
                foreach (Manager manager in managers)
                {
                    if (manager != null && managerType.IsInstanceOfType(manager))
                    {
                        found = manager;
                        byType[managerType] = manager;
                        break;
                    }
                }
            }

            if (found != null)
            {
                InitManager(found);
            }
            return found;
        }

        public bool ContainsManager<T>() where T : Manager
        {
            return GetManager(typeof(T)) != null;
        }

        public IEnumerable<Manager> GetManagers()
        {
            if (managers.Count == 0)
            {
                RegisterManagers();
            }
            return managers.ToArray();
        }

        private void RegisterManagers()
        {
            foreach (Manager manager in GetComponentsInChildren<Manager>(true))
            {
                if (!managers.Contains(manager))
                {
                    managers.Add(manager);
                }
            }
        }

        private void InitManagers()
        {
            foreach (Manager manager in managers.ToArray())
            {
                InitManager(manager);
            }
        }

        /// <summary>
        /// Inits the manager once, after the managers it names as dependencies. It is marked
        /// first, so a manager reached again from its own Init (or a cycle) is not re-entered. A
        /// failing Init is logged and the others still run.
        /// </summary>
        private void InitManager(Manager manager)
        {
            if (!initialised.Add(manager))
            {
                return;
            }

            Type[] dependencies = manager.GetDependencies();
            if (dependencies != null)
            {
                foreach (Type dependency in dependencies)
                {
                    GetManager(dependency);
                }
            }

            try
            {
                manager.Init();
            }
            catch (Exception e)
            {
                Debug.LogError("ManagersContainer: " + manager.GetType().Name + ".Init failed: " + e);
            }
        }
    }
}
