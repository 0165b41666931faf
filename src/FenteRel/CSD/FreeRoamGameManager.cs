/*
 * Sets up a networked free-roam session over Photon. Awake slows physics time, creates the network
 * car map and subscribes to the counter-finish and network-disconnect events; OnDestroy leaves the
 * room and removes those same handlers. Start spawns this client's car at the spawn point matching
 * its position among room players sorted by ID, then shows the in-game view. Spawning creates a
 * networked car controller, initializes it with this manager, publishes its car through
 * gameplayCar and the sky dome, and binds the vehicle input manager to it. Losing the network
 * shows a message unless paused, and both confirming that message and quitting load the garage
 * scene.
 */
using CnControls;
using FenteRel.ScriptableFramework.Variables;
using System.Collections.Generic;
using System.Linq;

using com.FenteRel.Network;
using MarchingBytes;
using UnityEngine;
using FenteRel.CSD.Network;
using FenteRel.CSD.UI;
using FenteRel.ProCamera;
using Cinemachine;

namespace FenteRel.CSD
{
    public class FreeRoamGameManager : Manager
    {

        bool m_GameRoundStarted = false;
        float m_GameStartTime;

        bool m_IsGameStarted;

        bool m_IsGameRunning;

        int opponentReadyConfirmation;

        /// <summary>
        /// Every assignment, even of the same value, calls EnableInput or DisableInput on the
        /// vehicle input manager, so setting this has side effects beyond the flag.
        /// </summary>
        public bool IsGameRunning
        {
            get
            {
                return m_IsGameRunning;
            }
            set
            {
                m_IsGameRunning = value;

                if (m_IsGameRunning)
                {
                    Manager.GetManager<FenteRel.VPExtensions.VehicleInputManager>().EnableInput();

                }
                else
                {
                    Manager.GetManager<FenteRel.VPExtensions.VehicleInputManager>().DisableInput();
                }
                Debug.Log("Enabling Inpout From here");
            }
        }

        FenteRel.CSD.UI.ChallengeModeUI m_ChallengeModeUI;
        public FenteRel.CSD.UI.ChallengeModeUI ChallengeModeUI
        {
            get
            {
                if (!m_ChallengeModeUI)
                {
                    m_ChallengeModeUI = Manager.GetManager<FenteRel.CSD.UI.ChallengeModeUI>();
                }
                return m_ChallengeModeUI;
            }
            set
            {
                m_ChallengeModeUI = value;
            }
        }

        PhotonView m_PhotonView;
        /// <summary>
        /// Looked up lazily on this GameObject and cached.
        /// </summary>
        public PhotonView PhotonView
        {
            get
            {
                if (!m_PhotonView)
                {
                    m_PhotonView = GetComponent<PhotonView>();
                }
                return m_PhotonView;
            }
            set
            {
                m_PhotonView = value;
            }
        }

        /// <summary>
        /// Keyed by int and created fresh in Awake; the property below exposes the same dictionary.
        /// </summary>
        public Dictionary<int, GameObject> m_NetworkCars;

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


        public ProCameraController cameraController;
        public GameObject carObject;
        public Transform[] spawnTargets;
        public GameObject myCar;
      

        public ScriptableFramework.Variables.GameObjectVariableRuntime gameplayCar;

        public ProCameraController proCamera;
        public CinemachineBrain cinemachineCamera;
        public CinemachineVirtualCamera watchCamera;
        public GameObject watchCamGO;
        public FenteRel.CSD.Utility.TargetFollow skyDome;
        public Texture2D currentSplatTexture;
        public bl_MiniMap miniMap;
        public GameObject vehicleMapMarkerPrefab;
        public FenteRel.CSD.Network.NetworkFreeRoamCarController myCarController;
        public List<ChallengeModeGameState> gameStates;
        public override void Awake()
        {
            base.Awake();
            // Slows the physics step for this scene through the shared TimeManager before anything
            // spawns.
            Manager.TimeManager.SetPhysicsTime(TimeSample.SLOW);
            m_NetworkCars = new Dictionary<int, GameObject>();
            // These are static events, so each handler is removed in OnDestroy; otherwise a static
            // event would keep calling a destroyed manager.
            FenteRel.CSD.UI.GamePlayCounterView.onGamePlayCounterFinish += GamePlayCounterView_onGamePlayCounterFinish;
            NetworkListener.onPlayerDisconnectedFromRoom += NetworkListener_onPlayerDisconnectedFromRoom;
            NetworkListener.onDisconnectFromNetwork += OnDisconnectFromNetwork;
        }

        private void NetworkListener_onPlayerDisconnectedFromRoom(com.FenteRel.Network.NetworkPlayer player)
        {

        }



        void GamePlayCounterView_onGamePlayCounterFinish()
        {
            // Input is enabled only when m_IsGameStarted is true, but the gameplay view is shown
            // either way.
            if (m_IsGameStarted)
            {
                IsGameRunning = true;
            }

            ChallengeModeUI.ShowView<ChallengeModeGamePlayView>();
        }

        void Start()
        {
            SpawnPlayerEverywhere();


            ChallengeModeUI.ShowView<InGameView>();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Leaving the room on destroy ends the Photon session whenever this scene is torn
            // down.
            PhotonNetwork.LeaveRoom();

            NetworkListener.onDisconnectFromNetwork -= OnDisconnectFromNetwork;
            GamePlayCounterView.onGamePlayCounterFinish -= GamePlayCounterView_onGamePlayCounterFinish;
            NetworkListener.onPlayerDisconnectedFromRoom -= NetworkListener_onPlayerDisconnectedFromRoom;
        }

        void OnDisconnectFromNetwork()
        {
            // While the pause view is active, no disconnect message is shown and no scene change
            // happens here.
            if (!ChallengeModeUI.GetView<PauseView>().Active)
            {
                GlobalUIManager.HideView<LoadingView>();
                GlobalUIManager.GetView<MessageView>().Show("DISSCONNECTED FROM NETWORK DETAIL", "RACE CANCEL", 0, OnDissconnectOK);
            }
        }
        void OnDissconnectOK()
        {
            SceneManager.LoadGarageScene();

        }

        public void OnQuitGame()
        {
            SceneManager.LoadGarageScene();
            PhotonNetwork.LeaveRoom();

        }

        //First We spawn car for everyone
        public void SpawnPlayerEverywhere()
        {
            // Picks the spawn point by rank in the room. For example, players with IDs 5, 2 and 9
            // sort to 2, 5, 9, so a local player with ID 5 gets index 1 and spawnTargets[1].
            // spawnTargets needs at least as many entries as players.
            var spwanPoint = spawnTargets[GetIndexOfMeInRoom()];
            // PhotonNetwork.Instantiate loads the named prefab from Resources and spawns it for
            // every client in the room, in group 0.
            myCarController = PhotonNetwork.Instantiate("NetworkFreeRoamCarController", spwanPoint.position, spwanPoint.rotation, 0).GetComponent<NetworkFreeRoamCarController>();

            // Initialize runs before linkedCar is read on the next lines.
            myCarController.Initialize(this);

            gameplayCar.Value = myCarController.linkedCar;
            skyDome.target = myCarController.linkedCar.transform;
         
            var inputManager = Manager.GetManager<FenteRel.VPExtensions.VehicleInputManager>();
            // Binds input to this client's own vehicle controller only, so local controls never
            // drive other players' cars.
            inputManager.InitVehicle(myCarController.linkedCar.GetComponent<VehiclePhysics.VPVehicleController>());
            inputManager.EnableInput();

        }

    

        /// <summary>
        /// The local car is followed by the pro camera. For another player's car, the Cinemachine
        /// brain takes over and the watch camera looks at the target.
        /// </summary>
        public void SetupCamera(bool isMine, GameObject target)
        {
            if (isMine)
            {
                watchCamGO.SetActive(false);
                proCamera.enabled = true;

                cinemachineCamera.enabled = false;
               
            }
            else
            {
                cinemachineCamera.enabled = true;

                proCamera.enabled = false;

                watchCamGO.SetActive(true);
                watchCamera.LookAt = target.transform;

            }
        }

        /// <summary>
        /// Instantiates a local copy and gives it the supplied view ID so Photon matches it with
        /// the owner's object. Only the owner's copy gets the camera and myCar; other copies have
        /// their standard input disabled.
        /// </summary>
        public void SpawnPlayer(int viewID, Vector3 pos, Quaternion rotation)
        {

            var go = Instantiate(carObject, pos, rotation);
            PhotonView photonView = go.GetComponent<PhotonView>();
            photonView.viewID = viewID;

            if (photonView.isMine)
            {
                cameraController.target = go.transform;
                myCar = go;
              

            }
            else
            {
                go.GetComponent<VehiclePhysics.VPStandardInput>().enabled = false;
            }


        }


        public int GetIndexOfMeInRoom()
        {
            // Sorting by ID gives every client the same order, so indexes from different clients
            // do not clash.
            List<PhotonPlayer> orderedList = new List<PhotonPlayer>(PhotonNetwork.playerList);
            orderedList = orderedList.OrderBy(p => p.ID).ToList();
         

            // Returns -1 if the local player is not in the list.
            return orderedList.IndexOf(PhotonNetwork.player);
        }


        /// <summary>
        /// Linear search over the current player list; returns null when no player has that ID.
        /// </summary>
        public PhotonPlayer GetPlayerFromId(int playerID)
        {

            foreach (PhotonPlayer element in PhotonNetwork.playerList)
            {
                if (element.ID == playerID)
                {

                    return element;
                }
            }
            return null;
        }

    }

}
