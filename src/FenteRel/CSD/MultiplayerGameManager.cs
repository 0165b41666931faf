/*
 * Registers as a manager and, in Awake, creates empty dictionaries for network cars and network
 * characters, exposed through NetworkCars and NetworkCharacters. It also holds the vehicle camera
 * controller and the player and car prefabs for multiplayer startup.
 */
using FenteRel.CSD;
using FenteRel.CSD.Network;
using FenteRel.CSD.UI;
using FenteRel.ProCamera;
using System.Collections.Generic;
using com.FenteRel.Network;
using Sirenix.OdinInspector;
using UnityEngine;

namespace FenteRel.CSD
{
    /// <summary>
    /// Handles Game startup for Multiplayer mode
    /// </summary>
    public class MultiplayerGameManager : Manager
    {

        /// <summary>
        /// Public, so it can be replaced directly as well as through NetworkCars; both give the
        /// same dictionary.
        /// </summary>
        public Dictionary<int, GameObject> m_NetworkCars;


        public Dictionary<int, GameObject> m_NetworkCharacters;

        /// <summary>
        /// The Odin inspector attribute groups this field under a "Camera" foldout in the
        /// inspector.
        /// </summary>
        [FoldoutGroup("Camera")]
        public FenteRel.ProCamera.ProCameraController vehicleCameraController;


        #region Player
        public GameObject networkPlayer;
        #endregion

        #region Vehicle
        public GameObject networkCar;
        #endregion


        public override void Awake()
        {
            base.Awake();

            // Assigned through the properties, which write the public fields, so any
            // inspector-serialized contents are replaced by empty dictionaries at Awake.
            NetworkCars = new Dictionary<int, GameObject>();
            NetworkCharacters = new Dictionary<int, GameObject>();

        }
        void Start()
        {


        }

        void SpawnCar(string carResourceName, int carID)
        {
           
        }

        void SpawnPlayer()
        {
           
        }


        public Dictionary<int, GameObject> NetworkCars
        {
            get
            {
                return m_NetworkCars;
            }

            set
            {
                m_NetworkCars = value;
            }
        }

        public Dictionary<int, GameObject> NetworkCharacters
        {
            get
            {
                return m_NetworkCharacters;
            }

            set
            {
                m_NetworkCharacters = value;
            }
        }
    }

}
