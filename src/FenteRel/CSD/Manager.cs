/*
 * Base class for scene managers, with a static registry keyed by each subclass's concrete runtime
 * type. Awake adds the instance when no entry exists for that type, OnDestroy removes the type's
 * entry, and GetManager<T> reads the registry by T. The static properties cache their first lookup
 * in static fields and look again whenever the cached object is null or destroyed. Managers must
 * have run Awake before anything reads them.
 */
using FenteRel.CSD.UI;
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace FenteRel.CSD
{
    /// <summary>
    /// Manager is the base class for multiple type of managers. Every manager related classes are working as Singleton.
    /// Manager class holds all the variables of type Managers so that it is easily accessible from 
    /// different class by using Manager.ManagerName. But as it does not inherit Singleton pattern,
    /// it is not kept alive across scene changes.
    /// </summary>
    public abstract class Manager : SerializedMonoBehaviour
    {
        /// <summary>
        /// Dictionary to store all managers in the game(Active Managers)
        /// </summary>
        private static Dictionary<Type, Manager> m_Managers;
        /// <summary>
        /// Created on first access, so the first manager to run Awake sets up the registry.
        /// </summary>
        private static Dictionary<Type, Manager> Managers
        {
            get
            {
                if (m_Managers == null)
                {
                    m_Managers = new Dictionary<Type, Manager>();
                }
                return m_Managers;
            }
        }
        
        // All the Managers List here
        private static GameManager m_GameManager;
        /// <summary>
        /// Static caches outlive scene loads; Unity's overloaded == makes a destroyed cached
        /// manager compare equal to null, so the property getters fetch it again.
        /// </summary>
        private static GarageCarManager m_GarageCarManager;
        private static MultiplayerGameManager m_MultiplayerGameManager;
        private static ProfileManager m_ProfileManager;
        private static DataManager m_DataManager;
        private static SceneManager m_SceneManager;
        private static TimeManager m_TimeManager;
        private static GlobalUIManager m_GlobalUIManager;
        private static AdManager m_AdManager;
        private static RemoteSettingsManager m_RemoteSettingsManager;
       

        protected Manager() { }

        public virtual void Awake()
        {
            //This one make sure that there is no duplicate manager.
            if (!Managers.ContainsKey(this.GetType()))
            {

                // The key is the concrete type, so GetManager<T> finds a manager only when T is
                // exactly its class, not a base class. A second instance of a type logs an error,
                // is not registered, and stays alive.
                Managers.Add(this.GetType(), this);
            }
            else
            {
                Debug.LogError("Duplicate Managers Found. Make sure to not duplicate two managers");
            }
        }

        public virtual void OnDestroy()
        {
            if (Managers.ContainsKey(this.GetType()))
            {
                Managers.Remove(this.GetType());
            }
        }

        public static T GetManager <T>()
        {
            // The lookup needs an exact type match. When no manager of type T is registered, the
            // null is converted and the call returns null.
            return m_Managers.ContainsKey(typeof(T)) ? (T)Convert.ChangeType(m_Managers[typeof(T)], typeof(T)) : (T)Convert.ChangeType(null, typeof(T));
        }

        public static GameManager GameManager
        {
            get
            {
                // If GameManager is not registered yet, null is cached and the lookup runs again
                // on the next read.
                if(m_GameManager == null)
                {
                    m_GameManager = GetManager<GameManager>();
                }
                return m_GameManager;
            }
        }

        public static GarageCarManager GarageCarManager
        {
            get
            {
                if (m_GarageCarManager == null)
                {
                    m_GarageCarManager = GetManager<GarageCarManager>();
                }
                return m_GarageCarManager;
            }
        }

        public static MultiplayerGameManager MultiplayerGameManager
        {
            get
            {
                if (m_MultiplayerGameManager == null)
                {
                    m_MultiplayerGameManager = GetManager<MultiplayerGameManager>();
                }
                return m_MultiplayerGameManager;
            }
        }

        public static ProfileManager ProfileManager
        {
            get
            {
                if (m_ProfileManager == null)
                {
                    m_ProfileManager = GetManager<ProfileManager>();
                }
                return m_ProfileManager;
            }
        }

        public static DataManager DataManager
        {
            get
            {
                if (m_DataManager == null)
                {
                    m_DataManager = GetManager<DataManager>();
                }
                return m_DataManager;
            }
        }

        public static SceneManager SceneManager
        {
            get
            {
                if (m_SceneManager == null)
                {
                    m_SceneManager = GetManager<SceneManager>();
                }
                return m_SceneManager;
            }
        }

        public static TimeManager TimeManager
        {
            get
            {
                if (m_TimeManager == null)
                {
                    m_TimeManager = GetManager<TimeManager>();
                }
                return m_TimeManager;
            }
        }

        public static GlobalUIManager GlobalUIManager
        {
            get
            {
                if (m_GlobalUIManager == null)
                {
                    m_GlobalUIManager = GetManager<GlobalUIManager>();
                }
                return m_GlobalUIManager;
            }
        }

        public static AdManager AdManager
        {
            get
            {
                if (m_AdManager == null)
                {
                    m_AdManager = GetManager<AdManager>();
                }
                return m_AdManager;
            }
        }

        public static RemoteSettingsManager RemoteSettingsManager
        {
            get
            {
                if (m_RemoteSettingsManager == null)
                {
                    m_RemoteSettingsManager = GetManager<RemoteSettingsManager>();
                }
                return m_RemoteSettingsManager;
            }
        }


    }
}
