/*
 * Sends a car's inputs and physical state over Photon and, on other clients, steers the local copy
 * toward them. The owner writes ten input values, then position, rotation, velocity and network
 * time. Receivers store these values, and the first packet snaps the car into place. FixedUpdate
 * then blends the car toward a position projected forward from the last packet. Drag-race mode
 * keeps the local X coordinate and uses the sender's timestamp; the other mode uses local receive
 * time.
 */
using UnityEngine;

using VehiclePhysics;
using FenteRel.VPExtensions;

namespace FenteRel.CSD.Network
{
    public class PhotonCarSync : Photon.PunBehaviour
    {

        #region MonoBehaviour CallBacks


		#region VariablesProperty

        /// <summary>
        /// Set by the first received packet; until then FixedUpdate does no correction.
        /// </summary>
        public bool isDataStartedReceiving;
        /// <summary>
        /// Switched on by NetworkDragRaceCarController; it picks both the blending path and whether
        /// the sender's timestamp is read.
        /// </summary>
        public bool isDragRaceSynch;

		private VehicleBase m_Vehicle;
		/// <summary>
		/// Found on this object or a parent the first time it is needed, unless assigned first.
		/// </summary>
		public VehicleBase Vehicle {
			get {
				if (!m_Vehicle) {
					m_Vehicle = GetComponentInParent<VehicleBase> ();
				}
				return m_Vehicle;
			}
			set {
				m_Vehicle = value;
			}
		}

		private PhotonView m_PhotonView;
		/// <summary>
		/// The network car controllers assign their own PhotonView here; otherwise it falls back to
		/// a PhotonView on this object.
		/// </summary>
		public PhotonView PhotonView {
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

		private VPStandardInput m_CarInput;

        private Rigidbody cachedRigidbody;
        public Rigidbody Rigidbody
        {
            get
            {
                return cachedRigidbody;
            }
        }

        private Vector3 correctPlayerPos;
        private Quaternion correctPlayerRot;
        private Vector3 currentVelocity;
        private double updateTime;

        /// <summary>
        /// Clearing this pauses network correction while packets keep updating the stored state.
        /// </summary>
        public bool updateNetworkPosition = true;

        public bool isReplayPlayed;
        #endregion

        void Awake()
        {
            Debug.Log(Manager.GetManager<VehicleInputManager>());
            cachedRigidbody = GetComponent<Rigidbody>();
        }

        public void FixedUpdate()
        {
            // Only non-owned copies are corrected; the owner's car runs on its own physics.
            if (isDataStartedReceiving && !PhotonView.isMine && updateNetworkPosition)
            {
                //	lerping to the new position and rotation

                if (isDragRaceSynch)
                {
                    DragRaceSync();
                }
                else
                {
                    ChallengeModeSync();
                }
            }
        }

        #endregion

        /// <summary>
        /// The first packet places the car directly instead of blending from its spawn point. In
        /// drag-race mode X stays at its local value, just as during later blending.
        /// </summary>
        void SetInitialUpdate()
        {
            isDataStartedReceiving = true;

            if (isDragRaceSynch)
            {
                var pos = correctPlayerPos;
                pos.x = transform.position.x;
                transform.position = pos;
                transform.rotation = correctPlayerRot;
                cachedRigidbody.velocity = currentVelocity;
            }
            else
            {
                transform.position = correctPlayerPos;
                transform.rotation = correctPlayerRot;
                cachedRigidbody.velocity = currentVelocity;
            }
        }

        void DragRaceSync()
        {
            // Projects the last position forward by the sender's timestamp. For example, with
            // received z = 100, velocity z = 20 and 0.1 s elapsed, the target is 100 + 20 × 0.1 ×
            // 0.98 = 101.96. Each step then covers 4 × deltaTime of the gap, which is 8% at a 0.02
            // s fixed step.
            var targetPos = correctPlayerPos + currentVelocity * (float)(PhotonNetwork.time - updateTime) * 0.98f;

            targetPos.x = transform.position.x;

            transform.position = Vector3.Lerp(transform.position, targetPos, Time.deltaTime * 4);
            // Rotation blends a little slower than position, at 3 instead of 4.
            transform.rotation = Quaternion.Lerp(transform.rotation, correctPlayerRot, Time.deltaTime*3);
            // Velocity is overwritten every step, so the physics step continues with the sender's
            // velocity.
            cachedRigidbody.velocity = currentVelocity;
        }

        void ChallengeModeSync()
        {
            // Elapsed time is measured from local receipt, so the projection does not include
            // network delay.
            var targetPos = correctPlayerPos + currentVelocity * (float)(Time.time - updateTime);
            transform.position = Vector3.Lerp(transform.position, targetPos, Time.deltaTime * 4);
            transform.rotation = Quaternion.Lerp(transform.rotation, correctPlayerRot, Time.deltaTime * 4);
            cachedRigidbody.velocity = currentVelocity;
        }
        #region Photon Stream Writer Reader

        //	we're sending every physical data synh every frmae.

        void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            // Writer and reader must keep the same order: ten inputs, position, rotation,
            // velocity, time. Outside drag-race mode the reader leaves the sent time unread.
            if (stream.isWriting)
            {
                var vpv = Vehicle.data.Get(Channel.Input);
                stream.SendNext(vpv[InputData.Throttle]);
                stream.SendNext(vpv[InputData.RawThrottle]);
                stream.SendNext(vpv[InputData.RawVerticalAxis]);
                stream.SendNext(vpv[InputData.Brake]);
                stream.SendNext(vpv[InputData.RawBrake]);
                stream.SendNext(vpv[InputData.Clutch]);
                stream.SendNext(vpv[InputData.RawSteer]);
                stream.SendNext(vpv[InputData.RawHorizontalAxis]);
                stream.SendNext(vpv[InputData.Gear]);
                stream.SendNext(vpv[InputData.Handbrake]);

                stream.SendNext(transform.position);
                stream.SendNext(transform.rotation);
                stream.SendNext(cachedRigidbody.velocity);
                stream.SendNext(PhotonNetwork.time);
            }
            else
            {

                var vpv = Vehicle.data.Get(Channel.Input);
                // Each value is unboxed as int, which matches the int values the sender writes.
                vpv[InputData.Throttle] = (int)stream.ReceiveNext();
                vpv[InputData.RawThrottle] = (int)stream.ReceiveNext();
                vpv[InputData.RawVerticalAxis] = (int)stream.ReceiveNext();
                vpv[InputData.Brake] = (int)stream.ReceiveNext();
                vpv[InputData.RawBrake] = (int)stream.ReceiveNext();
                vpv[InputData.Clutch] = (int)stream.ReceiveNext();
                vpv[InputData.RawSteer] = (int)stream.ReceiveNext();
                vpv[InputData.RawHorizontalAxis] = (int)stream.ReceiveNext();
                vpv[InputData.Gear] = (int)stream.ReceiveNext();
                vpv[InputData.Handbrake] = (int)stream.ReceiveNext();

                correctPlayerPos = (Vector3)stream.ReceiveNext();
                correctPlayerRot = (Quaternion)stream.ReceiveNext();
                currentVelocity = (Vector3)stream.ReceiveNext();
                if (isDragRaceSynch)
                {
                    updateTime = (double)stream.ReceiveNext();
                }
                else
                {
                    updateTime = Time.time;
                }

                // The first packet also sets isDataStartedReceiving, so this snap happens only
                // once.
                if (!isDataStartedReceiving)
                {
                    SetInitialUpdate();
                }
            }
        }

        #endregion
    }
    }
