/*
 * Links a Photon-networked object to that player's car object. On the owning client, Start
 * prepares the local car and sends two buffered RPCs to the other clients: one with the selected
 * car ID and one with its serialized configuration. On remote clients, those RPCs resolve the car
 * prefab and apply the received config, while a coroutine waits for linkedCar to appear before it
 * starts the engine audio. The manager references are static and shared by all instances, and
 * destroying this object also destroys its linked car.
 */
using System.Collections;
using FenteRel.CSD.Data;
using FenteRel.VPExtensions;
using UnityEngine;

namespace FenteRel.CSD.Network
{
    public class NetworkCarController : Photon.PunBehaviour
    {
        /// <summary>
        /// Shared by every instance. The getter looks the manager up again whenever Unity's
        /// overloaded null test finds it missing or destroyed.
        /// </summary>
        private static OnlinePlayerNamesManager m_OnlinePlayerNamesManager;
        public static OnlinePlayerNamesManager OnlinePlayerNamesManager
        {
            get
            {
                if (m_OnlinePlayerNamesManager == null)
                {
                    m_OnlinePlayerNamesManager = Manager.GetManager<OnlinePlayerNamesManager>();
                }
                return m_OnlinePlayerNamesManager;
            }
        }

        private static DataManager m_DataManager;

        public static DataManager DataManager
        {
            get
            {
                if (m_DataManager == null)
                {
                    m_DataManager = Manager.GetManager<DataManager>();
                }

                return m_DataManager;
            }
        }

        private PhotonView m_PhotonView;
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

        private CarConfigController m_LinkedCarConfigController;
        /// <summary>
        /// Looked up once from linkedCar and then cached, so it keeps pointing at the first linked
        /// car. linkedCar must already be set on first access.
        /// </summary>
        public CarConfigController LinkedCarConfigController
        {
            get
            {
                if (!m_LinkedCarConfigController)
                {
                    m_LinkedCarConfigController = linkedCar.GetComponent<CarConfigController>();
                }
                return m_LinkedCarConfigController;
            }
        }

        public GameObject carPrefabLink;
        public GameObject linkedCar;
        /// <summary>
        /// Copied from the PhotonView owner in Awake, and subclasses read it again during
        /// OnDestroy.
        /// </summary>
        public int ownerID;

        // Use this for initialization
        public virtual void Awake()
        {
            ownerID = PhotonView.owner.ID;
        }

        public virtual void Start()
        {
            if (PhotonView.isMine)
            {
                LinkedCarConfigController.InitializeNetworkCar();
                // OthersBuffered also delivers this RPC to clients that join later. The spawn RPC
                // goes out before the config RPC because the config handler reads
                // LinkedCarConfigController, which needs linkedCar to exist on the receiving side.
                PhotonView.RPC("SpawnNetworkCar", PhotonTargets.OthersBuffered, (int)DataManager.SelectedCarID);
                photonView.RPC("OnNetworkCarConfig_RPC", PhotonTargets.OthersBuffered, LinkedCarConfigController.carConfig.id, LinkedCarConfigController.carConfigData.Serialize());
            }
            else
            {
                // The owner branch goes through initialisation; remote copies only start their
                // engine sound here, once the owner's spawn RPC has made their car.
                StartCoroutine(StartEngineOnceSpawned());
            }
        }

        /// <summary>
        /// Polls once per frame until linkedCar is set, which on remote clients happens when the
        /// spawn RPC is handled. Only then is the engine sound started.
        /// </summary>
        IEnumerator StartEngineOnceSpawned()
        {
            while (linkedCar == null)
            {
                yield return 0;
            }
            LinkedCarConfigController.GetComponentInChildren<VPEngineAudioFmod>().StartEngine();
        }

        public virtual void OnDestroy()
        {
            if (linkedCar)
            {
                Destroy(linkedCar);
            }
        }

        /// <summary>
        /// Linear search over the current player list; returns null when no player has that ID.
        /// </summary>
        PhotonPlayer GetPlayerFromId(int playerID)
        {
            foreach (PhotonPlayer p in PhotonNetwork.playerList)
            {
                if (p.ID == playerID)
                {
                    return p;
                }
            }
            return null;
        }

        /// <summary>
        /// Remote path: resolves the network prefab for the car ID sent by the owner, and
        /// subclasses extend it to instantiate the car.
        /// </summary>
        public virtual void InitializeNetworkCar(int carID)
        {
            carPrefabLink = DataManager.carContainer.GetSelectedCar(carID, CarType.Network);
        }

        /// <summary>
        /// Owner path: the manager argument is not used here, and the prefab comes from the locally
        /// selected car ID.
        /// </summary>
        public virtual void Initialize(Manager manager)
        {
            carPrefabLink = DataManager.carContainer.GetSelectedCar((int)DataManager.SelectedCarID, CarType.Network);
        }

        [PunRPC]
        public void SpawnNetworkCar(int carId)
        {
            InitializeNetworkCar(carId);
        }

        [PunRPC]
        public void OnNetworkCarConfig_RPC(int carID, string carConfigData)
        {
            // Instantiating the CarConfig asset gives this opponent its own copy, so applying it
            // leaves the shared asset in the car container unchanged.
            CarConfig config = GameObject.Instantiate(DataManager.carContainer.GetCarConfig(carID));
            CarConfigData data = ScriptableObject.CreateInstance<CarConfigData>().Deserialize(carConfigData, false);
            LinkedCarConfigController.InitializeOpponentCar(config, data);
        }

        /// <summary>
        /// Empty here, so subclasses can write and read their own state during serialization.
        /// </summary>
        public virtual void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {

        }
    }
}
