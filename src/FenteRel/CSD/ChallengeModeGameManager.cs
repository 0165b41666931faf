/*
 * Runs a turn-based multiplayer climbing challenge over Photon. Each client spawns its own
 * networked car, and non-master clients report to the master when ready. The master then builds
 * the list of per-player states and runs the turns one player at a time through RPCs. During a
 * turn only the active player gets input, while a coroutine tracks the furthest z reached until
 * the finish line or the time limit. The result is broadcast so the master can record it and
 * either start the next turn or have every client show the ranking. Only the master changes
 * gameStates, and after each change it sends the others a JSON copy.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using FenteRel.ProCamera;
using Newtonsoft.Json;
using FenteRel.CSD.Network;
using VehiclePhysics;
using FenteRel.VPExtensions;
using FenteRel.Utility;
using FenteRel.CSD.UI;
using com.FenteRel.Network;

/// <summary>
/// One player's record in the turn order, serialized to JSON by the master and replaced wholesale
/// on the other clients.
/// </summary>
[System.Serializable]
public class ChallengeModeGameState
{
	public int playerID;
	public bool isGameRunning; 
	public bool isPlayed;
	/// <summary>
	/// Seconds the turn took, or gameTimeLimit when the turn timed out or the player disconnected.
	/// </summary>
	public float totalGameTime;
	/// <summary>
	/// Absolute z distance from spawnTargets[0] to the furthest z the car reached.
	/// </summary>
	public float distanceCovered;
	public bool isDisconnected;
	public bool isTimeOut;
	public string playerName;
}

namespace FenteRel.CSD
{
	public class ChallengeModeGameManager : Manager 
	{
		#region Fields & Properties
		
		#region Public Properties

		/// <summary>
		/// Seconds allowed per turn. It bounds the round timer and is reported as the time for
		/// timed-out turns.
		/// </summary>
		public float gameTimeLimit = 90f;
		
		#endregion

		// Internal
		private VehicleInputManager m_VehicleInputManager = null;
		/// <summary>
		/// Looked up on first use and cached. Unity's overloaded null test makes a destroyed
		/// manager count as missing, so it is fetched again.
		/// </summary>
		public VehicleInputManager VehicleInputManager {
			get{
				if (!m_VehicleInputManager) {
					m_VehicleInputManager = Manager.GetManager<VehicleInputManager> ();
				}

				return m_VehicleInputManager;
			}
		}

		/// <summary>
		/// Becomes true with the first StartPlayerTurn_RPC and switches how a leaving player is
		/// handled.
		/// </summary>
		private bool m_GameRoundStarted = false;
		private float m_GameStartTime = 0f;
		/// <summary>
		/// True only on the client whose turn is starting. The counter-finish handler checks it
		/// before giving input and starting the timer.
		/// </summary>
		private bool m_IsGameStarted;
		private bool m_IsGameRunning;
		public bool IsGameRunning {
			get {
				return m_IsGameRunning;
			}
			// Every assignment also enables or disables vehicle input, so setting this is the one
			// switch for whether the local car can be driven.
			set {
				m_IsGameRunning = value;
				if (m_IsGameRunning) {
					VehicleInputManager.EnableInput ();
				} else {
					VehicleInputManager.DisableInput ();
				}
			}
		}

		private ChallengeModeUI m_ChallengeModeUI = null;
		public ChallengeModeUI ChallengeModeUI {
			get{
				if (!m_ChallengeModeUI) {
					m_ChallengeModeUI = Manager.GetManager<ChallengeModeUI> ();
				}

				return m_ChallengeModeUI;
			}
			set {
				m_ChallengeModeUI = value;
			}
		}

		private PhotonView m_PhotonView = null;
		public PhotonView PhotonView{
			get {
				if (!m_PhotonView) {
					m_PhotonView = GetComponent<PhotonView>();
				}

				return m_PhotonView;
			}
			set {
				m_PhotonView = value;
			}
		}

		/// <summary>
		/// Keyed by Photon player ID. StartPlayerTurn_RPC indexes it with the active player's ID,
		/// so that entry must exist or the lookup throws.
		/// </summary>
		public Dictionary<int,GameObject> m_NetworkCars;
		public Dictionary<int,GameObject> NetworkCars {
			get{
				return m_NetworkCars;
			}
			set {
				m_NetworkCars = value;
			}
		}
		
		// Public
		public ProCameraController cameraController;
		public GameObject carObject;
		public Transform[] spawnTargets;
		public Transform[] turnOverCarTargets;
		public GameObject myCar;
		public ScriptableFramework.Variables.GameObjectVariableRuntime gameplayCar;
		public VehiclePhysics.TireFriction tireFriction;
		public Texture2D currentSplatTexture;
		public Transform finishLine;
		public NetworkChallengeModeCarController myCarController;
		public List<ChallengeModeGameState> gameStates;
		/// <summary>
		/// Counts OpponentReady_RPC calls received by the master.
		/// </summary>
		private int opponentReadyConfirmation = 0;
		private int myIndexInRoom;
		/// <summary>
		/// Furthest z reached this turn, clamped between 0 and the finish line's z.
		/// </summary>
		private float maxZDistance;

		#endregion

		/// <summary>
		/// Subscribes to the static counter and network events. A room with fewer than two players
		/// is treated at once as a lost connection.
		/// </summary>
		public override void Awake()
		{
			base.Awake ();

			m_NetworkCars = new Dictionary<int, GameObject> ();
			GamePlayCounterView.onGamePlayCounterFinish += GamePlayCounterView_onGamePlayCounterFinish;
			NetworkListener.onPlayerDisconnectedFromRoom += NetworkListener_onPlayerDisconnectedFromRoom;
			NetworkListener.onDisconnectFromNetwork += NetworkListener_onDisconnectFromNetwork;

			if (PhotonNetwork.room.PlayerCount < 2) {
				NetworkListener_onDisconnectFromNetwork ();
			}
		}

		/// <summary>
		/// The master waits for readiness messages, and every other client sends one after a delay.
		/// </summary>
		void Start()
		{
			// Instantiate Player Car
			SpawnPlayerEverywhere ();

			if (!PhotonNetwork.isMasterClient) {
				StartCoroutine (WaitAndSendRPC ());
			}

			AdManager.ShowBanner ();
		}


		#region Manager Methods Implementation

		/// <summary>
		/// Unsubscribes from the static events so they stop calling into this destroyed manager.
		/// </summary>
		public override void OnDestroy ()
		{
			base.OnDestroy();
			PhotonNetwork.LeaveRoom ();
			GamePlayCounterView.onGamePlayCounterFinish -= GamePlayCounterView_onGamePlayCounterFinish;
			NetworkListener.onPlayerDisconnectedFromRoom -= NetworkListener_onPlayerDisconnectedFromRoom;
			NetworkListener.onDisconnectFromNetwork -= NetworkListener_onDisconnectFromNetwork;
			AdManager.HideBanner ();
		}	

		#endregion

		#region Events Handler
		public void OnQuitGame()
		{
			PhotonNetwork.LeaveRoom();
			SceneManager.LoadGarageScene ();
		} 

		/// <summary>
		/// The spawn slot comes from this player's rank by ID. Input stays disabled until this
		/// player's turn starts.
		/// </summary>
		public void SpawnPlayerEverywhere()
		{
			myIndexInRoom = GetIndexOfMeInRoom ();
			var spawnTransform = spawnTargets[myIndexInRoom];

			GameObject spwanedCarController = PhotonNetwork.Instantiate ("NetworkChallengeModeCarController", spawnTransform.position, spawnTransform.rotation, 0);
			myCarController = spwanedCarController.GetComponent<NetworkChallengeModeCarController>();
			myCarController.Initialize (this);

			gameplayCar.Value = myCarController.linkedCar;
			VehicleInputManager.InitVehicle (myCarController.linkedCar.GetComponent<VPVehicleController> ());
			VehicleInputManager.DisableInput ();
		}

		#region Spawning RPCS

		/// <summary>
		/// Both branches target the car. Only the flag passed to ChangeCamera differs between own
		/// car and opponent car.
		/// </summary>
		public void SetupCamera(bool isMine,GameObject target)
		{
			if (isMine) {
				ChallengeModeCameraManager.Instance.ChangeCamera (true);
				ChallengeModeCameraManager.Instance.SetTarget (target.transform);
			} else {
				ChallengeModeCameraManager.Instance.ChangeCamera (false);
				ChallengeModeCameraManager.Instance.SetTarget (target.transform);
			}
		}

		/// <summary>
		/// Assigns the given view ID to a locally instantiated car. Only the owner's copy drives
		/// the camera and becomes myCar, and other copies lose their input component.
		/// </summary>
		public void SpawnPlayer(int viewID,Vector3 pos,Quaternion rotation)
		{
			GameObject car = Instantiate (carObject, pos, rotation);

			PhotonView photonView =  car.GetComponent<PhotonView> ();
			photonView.viewID = viewID;

			if (photonView.isMine) {
				cameraController.target = car.transform;
				myCar = car;
			} else {
				car.GetComponent<VPStandardInput> ().enabled = false;
			}
		}
		#endregion
		/// <summary>
		/// Sorting by ID gives every client the same order, so each player gets a distinct index.
		/// With IDs 1 and 2, player 2 gets index 1. The room must not hold more players than
		/// spawnTargets has entries.
		/// </summary>
		public int GetIndexOfMeInRoom()
		{
			List<PhotonPlayer> playerList = new List<PhotonPlayer>(PhotonNetwork.playerList);
			playerList = playerList.OrderBy (p => p.ID).ToList ();

			return playerList.IndexOf(PhotonNetwork.player);
		}

		public PhotonPlayer GetPlayerFromId(int playerID)
		{
			foreach (var p in PhotonNetwork.playerList) {
				if (p.ID == playerID) {
					return p;
				}
			}

			return null;
		}			

		/// <summary>
		/// The IsGameRunning guard makes this run once per turn, even though both reaching the
		/// finish and the timer expiring call it.
		/// </summary>
		public void OnPlayerCompleteChallenge(Vector3 finishLinePosition, bool isTimeOut)
		{
			if (IsGameRunning) {
				m_IsGameStarted = false;
				IsGameRunning = false;
				VehicleInputManager.StopEngine ();

				if (!isTimeOut) {
					// Finishing counts as reaching the finish line's z even if the tracked maximum
					// lags behind.
					maxZDistance = finishLinePosition.z;
				}

				// With spawn z 10 and maxZDistance 60, the reported distance is 50.
				float finalDistance = Mathf.Abs (maxZDistance - spawnTargets [0].transform.position.z);

				// Sent to all clients, but only the master records it. A timed-out turn reports
				// gameTimeLimit as its time.
				PhotonView.RPC ("OnPlayerFinishChallenge_RPC", PhotonTargets.All, 
					PhotonNetwork.player.ID, 
					!isTimeOut ? (Time.time - m_GameStartTime) : gameTimeLimit, 
					finalDistance,
					isTimeOut
				);
				
				// Stopping by name matches the name-based StartCoroutine in
				// GamePlayCounterView_onGamePlayCounterFinish.
				StopCoroutine ("GameRoundTimer");
				StartCoroutine ("StopCarInputs");
				Destroy (gameplayCar.Value.GetComponent<ChallengeModeCar> ());
				StartCoroutine ("ResetCarToTop");
			}
		}

		/// <summary>
		/// After 5 seconds, unless the results view is already showing, the car is moved to this
		/// player's turn-over target.
		/// </summary>
		IEnumerator ResetCarToTop()
		{
			yield return new WaitForSeconds (5f);

			if (!ChallengeModeUI.GetView<ClimbingChallengeStatsView> ().Active) {
				var rigidBody = myCarController.linkedCar.GetComponent<Rigidbody> ();

				rigidBody.isKinematic = true;
				rigidBody.isKinematic = false;

				myCarController.linkedCar.transform.position = turnOverCarTargets [myIndexInRoom].position;
				myCarController.linkedCar.transform.rotation = turnOverCarTargets [myIndexInRoom].rotation;
			}
		}

		/// <summary>
		/// Waits one frame, then zeroes steering, throttle and brake in the vehicle input channel
		/// and sets the handbrake to 10000.
		/// </summary>
		IEnumerator StopCarInputs()
		{
			yield return 0;
			int[] inputData = VehicleInputManager.vehicle.data.Get(Channel.Input);
			inputData [InputData.Steering] = 0;
			inputData [InputData.Throttle] = 0;
			inputData [InputData.Brake] = 0;
			inputData [InputData.Handbrake] = 10000;

			Debug.Log ("Input Stoppeed");
		}

		public string GetWinnerName(int winnerID)
		{
			foreach(var p in PhotonNetwork.playerList)
			{
				if(p.ID == winnerID)
				{
					return p.NickName;
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// Shows the cancel message that leads back to the garage. It shows nothing when the
		/// results view is already active, and always shows when no ChallengeModeUI is found.
		/// </summary>
		private void NetworkListener_onDisconnectFromNetwork ()
		{
			if (ChallengeModeUI == null) {
				Manager.GlobalUIManager.HideView<LoadingView> ();
				Manager.GlobalUIManager.GetView<MessageView> ().Show (
					"DISSCONNECTED FROM NETWORK DETAIL",
					"RACE CANCEL",
					0,
					OnDissconnectOK
				);

				return;
			}

			if (!ChallengeModeUI.GetView<ClimbingChallengeStatsView>().Active) {
				Manager.GlobalUIManager.HideView<LoadingView> ();
				Manager.GlobalUIManager.GetView<MessageView> ().Show (
					"DISSCONNECTED FROM NETWORK DETAIL",
					"RACE CANCEL",
					0,
					OnDissconnectOK
				);
			}
		}
			
		/// <summary>
		/// Sending the app to the background forfeits the match: the client leaves the room and
		/// loads the garage.
		/// </summary>
		private void OnApplicationPause(bool pauseStatus)
		{
			if (pauseStatus) {
				PhotonNetwork.LeaveRoom();
				Manager.SceneManager.LoadGarageScene ();
			}
		}
		#endregion

		/// <summary>
		/// Seconds left in the turn, going negative once the limit has passed.
		/// </summary>
		public float GetRoundTime()
		{
			return gameTimeLimit - (Time.time - m_GameStartTime);
		}

		/// <summary>
		/// Runs every frame of the active player's turn, raising maxZDistance as the car climbs.
		/// When time runs out it ends the turn as a timeout.
		/// </summary>
		IEnumerator GameRoundTimer()
		{
			while ((Time.time - m_GameStartTime) < gameTimeLimit) {
				if (myCarController.linkedCar.transform.position.z > maxZDistance) {
					maxZDistance = Mathf.Clamp (myCarController.linkedCar.transform.position.z, 0, finishLine.position.z);				
				}

				yield return 0;
			}

			OnPlayerCompleteChallenge (gameplayCar.Value.transform.position,true);
		}

		/// <summary>
		/// Full course length along z, from the first spawn point to the finish line.
		/// </summary>
		public float GetMaxDistance()
		{
			return finishLine.position.z - spawnTargets [0].transform.position.z;
		}


		/// <summary>
		/// After 3 seconds the client tells only the master that it is ready.
		/// </summary>
		IEnumerator WaitAndSendRPC()
		{
			yield return new WaitForSeconds (3);

			PhotonView.RPC ("OpponentReady_RPC", PhotonNetwork.masterClient);
		}

		/// <summary>
		/// The master counts confirmations. When every other player has confirmed (2 in a 3-player
		/// room), it tells all clients to start.
		/// </summary>
		void OnOpponentConfirmation()
		{		
			opponentReadyConfirmation++;

			if (opponentReadyConfirmation == PhotonNetwork.room.PlayerCount - 1) {
				PhotonView.RPC ("AllPlayerReadyToPlay_RPC", PhotonTargets.All);
			}
		}

		/// <summary>
		/// Only the master builds the states, in playerList order, shares them and opens the first
		/// turn.
		/// </summary>
		void OnAllPlayerReady()
		{
			if (PhotonNetwork.isMasterClient) {
				gameStates = new List<ChallengeModeGameState> ();
				foreach (var player in PhotonNetwork.playerList) {
					gameStates.Add (new ChallengeModeGameState () {
						playerID = player.ID,
						playerName = player.NickName
					});
				}
				UpdateGameStatus ();
				StartInitialRoundPopup ();
			}
		}

		/// <summary>
		/// Goes to Others only, since the master keeps its own list as the source.
		/// </summary>
		void UpdateGameStatus()
		{
			PhotonView.RPC ("OnPlayerGameStateUpdate_RPC", PhotonTargets.Others, JsonConvert.SerializeObject (gameStates));
		}

		/// <summary>
		/// Picks the first unplayed player in list order. The turn RPC goes out before the state
		/// update.
		/// </summary>
		void StartNextPlayerTurn()
		{
			foreach (var state in gameStates) {
				if (!state.isPlayed) {
					PhotonView.RPC ("StartPlayerTurn_RPC", PhotonTargets.All, state.playerID);
					state.isGameRunning = true;
					UpdateGameStatus ();
					break;
				}
			}
		}

		/// <summary>
		/// Like StartNextPlayerTurn, but the state update goes out first, and the RPC shows the
		/// turn-order popup before the turn starts.
		/// </summary>
		void StartInitialRoundPopup()
		{
			foreach (var state in gameStates) {
				if (!state.isPlayed) {
					state.isGameRunning = true;
					UpdateGameStatus ();
					PhotonView.RPC ("ShowPopupAndStartRound_RPC", PhotonTargets.All, state.playerID);
					break;
				}				
			}
		}

		bool IsAllPlayerPlayed()
		{
			foreach (var state in gameStates) {
				if (!state.isPlayed) {
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Finishers come first, ordered by fastest time, followed by timed-out players, ordered by
		/// greatest distance. For example, A at 40 s, B at 35 s, C timed out at 70 and D timed out
		/// at 90 rank as B, A, D, C.
		/// </summary>
		List<ChallengeModeGameState> GetRankingGameState()
		{
			var states = new List<ChallengeModeGameState> ();

			states = gameStates.OrderBy (s => s.totalGameTime).ToList ();

			List<ChallengeModeGameState> tempStates = new List<ChallengeModeGameState> ();

			foreach (var state in gameStates) {
				if (state.isTimeOut) {
					states.Remove (state);
					tempStates.Add (state);
				}
			}

			List<ChallengeModeGameState> sortedRemovedTemp = tempStates.OrderByDescending (s => s.distanceCovered).ToList ();

			states.AddRange(sortedRemovedTemp);

			return states;
		}

		/// <summary>
		/// Every stats row is hidden, then one row is filled per ranked player, so there must be at
		/// least as many rows as players.
		/// </summary>
		void OnAllGameRoundFinish()
		{
			StopCoroutine ("ResetCarToTop");

			var climbingStatView = ChallengeModeUI.GetView<ClimbingChallengeStatsView> ();
			var states = GetRankingGameState ();

			foreach (var playerStatsView in climbingStatView.playersStatsView) {
				playerStatsView.gameObject.SetActive (false);
			}

			for (int i = 0; i < states.Count; i++) {
				var view = climbingStatView.playersStatsView [i];
				view.gameObject.SetActive (true);

				view.Initialize(states[i].playerName,states[i].distanceCovered,states[i].totalGameTime,100,gameTimeLimit);
				view.state = states [i];
			}
			ChallengeModeUI.ShowView<ClimbingChallengeStatsView> ();
		}

		/// <summary>
		/// Only the master acts. It marks the player played, shares the states, then either ends
		/// the game for all or starts the next unplayed turn.
		/// </summary>
		void OnPlayerTurnOverOrFinish(int playerID,float time,float distanceCovered,bool isTimeOut)
		{
			if (PhotonNetwork.isMasterClient) {
				foreach (var state in gameStates) {
					if (state.playerID == playerID) {
						state.isGameRunning = false;
						state.isPlayed = true;
						state.totalGameTime = time;
						state.distanceCovered = distanceCovered;
						state.isTimeOut = isTimeOut;
					}
				}

				UpdateGameStatus ();

				if (IsAllPlayerPlayed ()) {

					Debug.Log ("All Player Playerd Round Time to Game State");

					PhotonView.RPC ("OnAllGameRoundFinish_RPC", PhotonTargets.All);
				} else {
					StartNextPlayerTurn ();
				}
			}
		}

		string GetPlayerNameFormID(int photonID)
		{
			foreach (var p in PhotonNetwork.playerList) {
				if (p.ID == photonID) {
					return p.NickName;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Player names in gameStates order, which is the turn order shown in the popup.
		/// </summary>
		string[] GetPlayerInRoundSorting()
		{
			var sorting = new string[gameStates.Count];

			int index = 0;
			foreach (var state in gameStates) {
				sorting [index] = GetPlayerNameFormID (state.playerID);
				index++;
			}

			return sorting;
		}

		/// <summary>
		/// Every client runs this from ShowPopupAndStartRound_RPC, so after the 5-second popup each
		/// starts the turn locally instead of through another RPC.
		/// </summary>
		IEnumerator ShowPopupAndStartTurn(int playerID)
		{
			ChallengeModeUI.GetView<ClimbingChallengePlayersView> ().SetPlayers (GetPlayerInRoundSorting ());
			ChallengeModeUI.ShowView<ClimbingChallengePlayersView> ();
			yield return new WaitForSeconds (5f);
			ChallengeModeUI.HideView<ClimbingChallengePlayersView> ();
			StartPlayerTurn_RPC (playerID);
		}
			
		/// <summary>
		/// Before the first turn the master checks readiness again against the smaller room, so a
		/// player who leaves cannot stall the start. A master left alone cancels. After play has
		/// begun, an unplayed leaver is recorded as a timed-out turn, and the game advances if it
		/// was their turn.
		/// </summary>
		void NetworkListener_onPlayerDisconnectedFromRoom (com.FenteRel.Network.NetworkPlayer player)
		{
			if (m_GameRoundStarted) {
				if (PhotonNetwork.isMasterClient) {
					foreach (var state in gameStates) {
						if (int.Parse (player.Id) == state.playerID && !state.isPlayed) {

							state.isDisconnected = true;
							state.isPlayed = true;
							state.isTimeOut = true;
							state.totalGameTime = gameTimeLimit;

							Manager.GlobalUIManager.GetView<InfoPopup> ().Show ("OPPONET DISSCONNECTED DETAIL", "DISSCONNECTED", 2.0f);

							if (state.isGameRunning) {
								OnPlayerTurnOverOrFinish (int.Parse (player.Id), gameTimeLimit, 0, true);
							} else {
								UpdateGameStatus ();
							}
						}
					}
				}
			} else {
				if (PhotonNetwork.isMasterClient) {

					if (PhotonNetwork.room.PlayerCount > 1) {
						if (opponentReadyConfirmation == PhotonNetwork.room.PlayerCount - 1) {
							PhotonView.RPC ("AllPlayerReadyToPlay_RPC", PhotonTargets.All);
						}
					} else {
						Manager.GlobalUIManager.HideView<LoadingView> ();
						Manager.GlobalUIManager.GetView<MessageView> ().Show (
							"DISSCONNECTED FROM NETWORK DETAIL",
							"RACE CANCEL",
							0,
							OnDissconnectOK
						);
					}
				}
			}
		}

		void OnDissconnectOK()
		{
			Manager.SceneManager.LoadGarageScene ();
		}

		/// <summary>
		/// Every client records the start time so GetRoundTime works for spectators. Only the
		/// active player gets input and the timer.
		/// </summary>
		void GamePlayCounterView_onGamePlayCounterFinish ()
		{
			m_GameStartTime = Time.time;
			if (m_IsGameStarted) {
				IsGameRunning = true;
				StartCoroutine ("GameRoundTimer");
			}
			ChallengeModeUI.ShowView<ChallengeModeGamePlayView> ();
		}

		[PunRPC]
		public void OnAllGameRoundFinish_RPC()
		{
			OnAllGameRoundFinish ();
		}

		[PunRPC]
		public void ShowPopupAndStartRound_RPC(int playerID)
		{
			StartCoroutine (ShowPopupAndStartTurn (playerID));
		}

		/// <summary>
		/// Each client points its camera at the active player's car, shows the input panel only to
		/// that player and starts the countdown.
		/// </summary>
		[PunRPC]
		public void StartPlayerTurn_RPC(int playerID)
		{
			m_GameRoundStarted = true;
			if (playerID == PhotonNetwork.player.ID) {
				SetupCamera (true, NetworkCars [playerID]);
				m_IsGameStarted  = true;
				ChallengeModeUI.GetView<ChallengeModeGamePlayView> ().ToggleInputPanel (true);

				Debug.Log ("Starting From Here : " + playerID);
			} else {
				m_IsGameStarted = false;
				SetupCamera (false, NetworkCars [playerID]);
				ChallengeModeUI.GetView<ChallengeModeGamePlayView> ().ToggleInputPanel (false);
			}

			ChallengeModeUI.ShowView<GamePlayCounterView> ();
		}

		[PunRPC]
		public void OnPlayerGameStateUpdate_RPC(string playerData)
		{
			// Replaces the local list with the master's copy, so local edits on non-master clients
			// would be overwritten.
			gameStates = JsonConvert.DeserializeObject<List<ChallengeModeGameState>> (playerData);
		}

		/// <summary>
		/// Replies only to the requester with this client's car view ID and pose.
		/// </summary>
		[PunRPC]
		public void RequestOpponentCar(int requesterId)
		{
			PhotonView.RPC ("SpwanNetworkCar", GetPlayerFromId(requesterId), myCar.GetComponent<PhotonView>().viewID,myCar.transform.position,myCar.transform.rotation);
		}

		[PunRPC]
		public void SpwanNetworkCar(int viewID,Vector3 pos,Quaternion rotation)
		{
			SpawnPlayer (viewID, pos, rotation);
		}

		/// <summary>
		/// Like SpawnPlayer, but the position comes from a spawn slot and myCar is left unchanged.
		/// </summary>
		[PunRPC]
		public void SpawnPlayer_RPC(int spawnIndex, int viewID) {
			var spawnTransform = spawnTargets [spawnIndex];
			GameObject car = Instantiate (carObject, spawnTransform.position, spawnTransform.rotation);
			PhotonView photonView = car.GetComponent<PhotonView> ();
			photonView.viewID = viewID;

			if (photonView.isMine) {
				cameraController.target = car.transform;
			} else {
				car.GetComponent<VPStandardInput> ().enabled = false;
			}
		}

		[PunRPC]
		public void OpponentReady_RPC()
		{			
			OnOpponentConfirmation ();
		}

		[PunRPC]
		public void AllPlayerReadyToPlay_RPC()
		{			
			OnAllPlayerReady ();
		}

		[PunRPC]
		public void GameCounterStart_RPC()
		{			
			ChallengeModeUI.ShowView<GamePlayCounterView> ();
		}

		/// <summary>
		/// Stops local input and announces the winner, naming them by their ID's nickname.
		/// </summary>
		[PunRPC]
		public void OnChallengeOver(int playerId)
		{
			IsGameRunning = false;

			if (playerId == PhotonNetwork.player.ID) {
				ChallengeModeUI.GetView<ChallengeModeGameStateView> ().Show ("You win the challenge.");
			} else {
				ChallengeModeUI.GetView<ChallengeModeGameStateView> ().Show (GetWinnerName (playerId) + " win the challenge.");
			}
		}

		/// <summary>
		/// Delivered to every client, but OnPlayerTurnOverOrFinish does nothing except on the
		/// master.
		/// </summary>
		[PunRPC]
		public void OnPlayerFinishChallenge_RPC(int playerId,float time,float distanceCovered,bool isTimeOut)
		{			
			OnPlayerTurnOverOrFinish (playerId, time, distanceCovered, isTimeOut);
		}
	}
}
