/*
 * Shares a car's configuration with other clients. At Start the owner sends the car id and
 * serialized config data in a buffered RPC, so players who join later also receive it. On
 * receiving clients the RPC starts a coroutine that waits for linkedCarConfigController to be
 * assigned, then builds the opponent car from that data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using FenteRel.CSD.Data;
using FenteRel.VPExtensions;

namespace FenteRel.CSD.Network
{
    public class PhotonCarObserver : Photon.MonoBehaviour
    {

        #region MonoBehaviour CallBacks

        /// <summary>
        /// On the owner it must be set before Start, because InitializeCarData reads it at once; on
        /// receivers it may arrive later.
        /// </summary>
        public CarConfigController linkedCarConfigController;

        void Awake()
        {
        }

        void Start()
        {
            InitializeCarData();
        }
        #endregion

        #region SynchRoutines
        void InitializeCarData()
        {
            if (photonView.isMine)
            {
                photonView.RPC("OnNetworkCarConfig_RPC", PhotonTargets.OthersBuffered, linkedCarConfigController.carConfig.id, linkedCarConfigController.carConfigData.Serialize());
            }
        }
        /// <summary>
        /// Polls every frame; if the controller is never assigned, the coroutine never finishes.
        /// </summary>
        IEnumerator WaitAndInitialize(int carID, string carConfigData)
        {
            while (linkedCarConfigController == null)
            {
                yield return 0;
            }
            linkedCarConfigController.InitializeOpponentCar(carID, carConfigData);
        }
        #endregion

        #region RPCs
        [PunRPC]
        public void OnNetworkCarConfig_RPC(int carID, string carConfigData)
        {
            StartCoroutine(WaitAndInitialize(carID, carConfigData));
        }
        #endregion
    }
}
