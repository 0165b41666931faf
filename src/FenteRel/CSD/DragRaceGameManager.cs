using System.Collections;
using System.Collections.Generic;
using FenteRel.CSD.Network;
using FenteRel.CSD.UI;
using FenteRel.ProCamera;
using FenteRel.ScriptableFramework.Variables;
using FenteRel.VPExtensions;
using Newtonsoft.Json;
using UnityEngine;
using VehiclePhysics;

namespace FenteRel.CSD
{
    /// <summary>
    /// Runs a one-on-one drag race: spawns my car and the opponent (an AI when I am alone in the
    /// room and the AI is enabled), counts down once every player's car is ready, judges my start
    /// and up-shifts, tracks both runs to the finish line and hands them to DragRaceStatesView.
    /// Each client drives its own car and sees it at spawnTargets[0]; the opponent's run arrives
    /// by RPC when the opponent finishes.
    /// </summary>
    public class DragRaceGameManager : Manager
    {
        public delegate void OnShiftChange(VPVehicleSpecification.GearShiftType type);
        public static event OnShiftChange onShiftChange;

        static void RaiseOnShiftChange(VPVehicleSpecification.GearShiftType type)
        {
            if (onShiftChange != null)
            {
                onShiftChange(type);
            }
        }

        public Transform[] spawnTargets;
        public Transform finishLine;
        public VPReplayAsset testDriveReplayAsset;
        public GameObjectVariableRuntime gameplayCar;
        public CameraSet raceCameraSet;
        public DragRaceRewardConfig rewardConfig = new DragRaceRewardConfig();
        /// <summary>
        /// Seconds to wait, once I have finished, for the opponent to finish before the results
        /// show; a later opponent run still reaches the results view.
        /// </summary>
        public float opponentWaitTime = 10f;

        public NetworkDragRaceCarController myCarController;
        public NetworkDragRaceCarController opponentCarController;
        public DragRacePlayerState myState;
        public DragRacePlayerState opponentState;
        /// <summary>
        /// My start (key 1) and each up-shift, keyed by the gear shifted into.
        /// </summary>
        public Dictionary<int, VPVehicleSpecification.GearShiftType> shiftStates = new Dictionary<int, VPVehicleSpecification.GearShiftType>();

        private bool m_IsAIRace;
        private bool m_IsRaceRunning;
        private bool m_IsResultShown;
        private int m_ReadyCount;
        private int m_LastGear;

        public VehicleInputManager VehicleInputManager
        {
            get
            {
                return GetManager<VehicleInputManager>();
            }
        }

        public ChallengeModeUI ChallengeModeUI
        {
            get
            {
                return GetManager<ChallengeModeUI>();
            }
        }

        public PhotonView PhotonView
        {
            get
            {
                return GetComponent<PhotonView>();
            }
        }

        public override void Awake()
        {
            base.Awake();
            GamePlayCounterView.onGamePlayCounterFinish += GamePlayCounterView_onGamePlayCounterFinish;
            VehicleInputManager.onChangeGear += VehicleInputManager_onChangeGear;
        }

        void Start()
        {
            SpawnPlayers();
            StartCoroutine(WaitForCarsAndGetReady());
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            GamePlayCounterView.onGamePlayCounterFinish -= GamePlayCounterView_onGamePlayCounterFinish;
            VehicleInputManager.onChangeGear -= VehicleInputManager_onChangeGear;
        }

        void Update()
        {
            if (!m_IsRaceRunning)
            {
                return;
            }
            if (!myState.crossedFinishLine && TrackRun(myState, myCarController))
            {
                OnMyRaceFinished();
            }
            if (m_IsAIRace && !opponentState.crossedFinishLine && TrackRun(opponentState, opponentCarController))
            {
                opponentCarController.Break();
            }
        }

        /// <summary>
        /// A remote opponent's car registers itself as opponentCarController when it spawns.
        /// </summary>
        void SpawnPlayers()
        {
            myCarController = PhotonNetwork.Instantiate("NetworkDragRaceCarController", spawnTargets[0].position, spawnTargets[0].rotation, 0).GetComponent<NetworkDragRaceCarController>();
            myCarController.Initialize(this);
            myCarController.linkedCar.GetComponent<CameraTargetSetup>().cameraSet = raceCameraSet;
            gameplayCar.Value = myCarController.linkedCar;

            myState = new DragRacePlayerState();
            myState.playerName = PhotonNetwork.player.NickName;
            opponentState = new DragRacePlayerState();

            if (PhotonNetwork.room.PlayerCount < 2 && GameManager.isDragRaceAIEnabled)
            {
                m_IsAIRace = true;
                var carConfigs = DataManager.carContainer.carConfigs;
                var aiCar = PhotonNetwork.Instantiate("NetworkDragRaceCarController", spawnTargets[1].position, spawnTargets[1].rotation, 0).GetComponent<NetworkDragRaceCarController>();
                aiCar.InitializeAICar(carConfigs[Random.Range(0, carConfigs.Count)].id);
                opponentState.playerName = GameManager.dragRaceAiConfig.playerName;
            }
            else
            {
                foreach (PhotonPlayer player in PhotonNetwork.playerList)
                {
                    if (player != PhotonNetwork.player)
                    {
                        opponentState.playerName = player.NickName;
                    }
                }
            }
        }

        IEnumerator WaitForCarsAndGetReady()
        {
            while (!IsCarReady(myCarController) || (m_IsAIRace && !IsCarReady(opponentCarController)))
            {
                yield return null;
            }
            PhotonView.RPC("OnPlayerReady_RPC", PhotonNetwork.masterClient);
        }

        bool IsCarReady(NetworkDragRaceCarController car)
        {
            return car != null && car.isAllPerformancesApplied && car.vpSpecification != null && car.vpSpecification.isInit;
        }

        /// <summary>
        /// Updates a run from its car; true on the frame the car crosses the finish line.
        /// </summary>
        bool TrackRun(DragRacePlayerState state, NetworkDragRaceCarController car)
        {
            VPVehicleSpecification spec = car.vpSpecification;
            float speed = spec.SpeedKPHFloat;
            if (state.timeTo60 <= 0 && speed >= 60)
            {
                state.timeTo60 = Time.time;
            }
            if (state.timeTo100 <= 0 && speed >= 100)
            {
                state.timeTo100 = Time.time;
            }
            state.normalizeDistance = Mathf.InverseLerp(spawnTargets[0].position.z, finishLine.position.z, car.linkedCar.transform.position.z);
            if (state.normalizeDistance < 1)
            {
                return false;
            }
            state.crossedFinishLine = true;
            state.raceEndTime = Time.time;
            state.raceFinishSpeed = spec.SpeedKPH;
            return true;
        }

        /// <summary>
        /// Judges the rpm at which my car goes into the gear: first gear at the start against the
        /// peak torque window, higher gears against the window near the limiter.
        /// </summary>
        void JudgeShift(int gear)
        {
            VPVehicleSpecification.GearShiftType type = myCarController.vpSpecification.GetGearShiftType(gear);
            shiftStates[gear] = type;
            RaiseOnShiftChange(type);
        }

        void OnMyRaceFinished()
        {
            VehicleInputManager.DisableInput();
            myCarController.Break();
            ChallengeModeUI.HideView<VehicleInputView>();
            ChallengeModeUI.HideView<InGameView>();
            PhotonView.RPC("OnOpponentFinished_RPC", PhotonTargets.Others, JsonConvert.SerializeObject(myState));
            StartCoroutine(WaitForOpponentAndShowResult());
        }

        IEnumerator WaitForOpponentAndShowResult()
        {
            float waitUntil = Time.time + opponentWaitTime;
            while (!opponentState.crossedFinishLine && Time.time < waitUntil)
            {
                yield return null;
            }
            m_IsRaceRunning = false;
            m_IsResultShown = true;
            DragRaceStatesView statesView = ChallengeModeUI.GetView<DragRaceStatesView>();
            statesView.SetMyState(myState, opponentState);
            statesView.Show();
        }

        /// <summary>
        /// In neutral during the countdown, so the player can rev for the start.
        /// </summary>
        [PunRPC]
        public void StartCountDown_RPC()
        {
            VehicleInputManager.IsAutoShiftGear = false;
            VehicleInputManager.SetManualGearNumber(0);
            VehicleInputManager.EnableInput();
            ChallengeModeUI.ShowView<InGameView>();
            ChallengeModeUI.ShowView<VehicleInputView>();
            ChallengeModeUI.ShowView<GamePlayCounterView>();
        }

        void GamePlayCounterView_onGamePlayCounterFinish()
        {
            CutSceneCameraController.Instance.SetMainCamera();
            VehicleInputManager.SetManualGearNumber(1);
            m_LastGear = 1;
            myState.raceStartTime = Time.time;
            JudgeShift(1);
            if (m_IsAIRace)
            {
                opponentState.raceStartTime = Time.time;
                opponentCarController.vpController.gearbox.autoShift = true;
                opponentCarController.Throttle();
            }
            m_IsRaceRunning = true;
        }

        /// <summary>
        /// Every gear change reaches the opponent's copy of my car; up-shifts are judged. The
        /// event also comes when the gear stayed at its limit, which is left out.
        /// </summary>
        void VehicleInputManager_onChangeGear(bool isIncrease)
        {
            if (!m_IsRaceRunning || myState.crossedFinishLine)
            {
                return;
            }
            int gear = myCarController.vpSpecification.ManualGear;
            if (gear == m_LastGear)
            {
                return;
            }
            m_LastGear = gear;
            myCarController.ChangeGearRPC(isIncrease);
            if (isIncrease && gear <= myCarController.vpSpecification.perfectShiftRange.Count)
            {
                JudgeShift(gear);
            }
        }

        /// <summary>
        /// Sent to the master by each player once its cars are ready; the master starts the
        /// countdown everywhere when all players in the room are.
        /// </summary>
        [PunRPC]
        public void OnPlayerReady_RPC()
        {
            m_ReadyCount++;
            if (m_ReadyCount >= PhotonNetwork.room.PlayerCount)
            {
                PhotonView.RPC("StartCountDown_RPC", PhotonTargets.All);
            }
        }

        [PunRPC]
        public void OnOpponentFinished_RPC(string state)
        {
            opponentState = JsonConvert.DeserializeObject<DragRacePlayerState>(state);
            if (m_IsResultShown)
            {
                ChallengeModeUI.GetView<DragRaceStatesView>().SetOpponentState(opponentState, myState);
            }
        }
    }
}
