/*
 * Keeps a Photon character in step across clients. The owner streams animator input, look target
 * and fire look point on each serialization tick, and remote copies apply them in Update to the
 * animator monitor and the IK target. Remote copies are made passive 0.5 s after Start, so only
 * network data moves them. Cross-fades arrive separately through the SyncAnimatorMonitor RPC.
 */
using Opsive.ThirdPersonController;
using Opsive.ThirdPersonController.Integration.FinalIK;
using UnityEngine;

namespace FenteRel.ThirdPersonController.Integration.Photon
{
    public class NetworkCharacter : global::Photon.PunBehaviour
    {
        public PhotonView PhotonView
        {
            get { return  m_view; }
        }
        
        /// <summary>
        /// Set by the owner's weapon on each shot and streamed out with the other values.
        /// </summary>
        internal Vector3 m_TargetLookDirectionLookPointSend;
        /// <summary>
        /// Received fire look point, which remote weapons read. It stays Vector3.zero until the
        /// first update arrives.
        /// </summary>
        internal Vector3 m_TargetLookDirectionLookPoint;
        
        
        private PhotonView m_view;
        protected RigidbodyCharacterController m_Controller;
        private Rigidbody m_Rigidbody;
        private PUNAnimatorMonitor m_animatorMonitor;
        private Vector3 m_correctPlayerPos;
        private Quaternion m_correctPlayerRot;
        private float m_HorizontalMovement;
        private float m_ForwardMovement;
        private Quaternion m_LookRotation;
        private Vector3 m_targetLookPosition;
        private FinalIKControllerBridge ikController;
        private string[] animatorData;
        private object[] animatorData1;
        private string[] newData;
        private string data;
        private SharedMethod<Vector3> m_TargetLookPosition;

        private void Start()
        {
            m_view = GetComponent<PhotonView>();
            m_Controller = GetComponent<RigidbodyCharacterController>();
            m_Rigidbody = GetComponent<Rigidbody>();
            m_animatorMonitor = GetComponent<PUNAnimatorMonitor>();
            ikController = GetComponent<FinalIKControllerBridge>();

            // Binds shared fields such as m_TargetLookPosition against the camera's GameObject.
            // The writing side of OnPhotonSerializeView invokes that method, so this binding must
            // succeed on the owner.
            SharedManager.InitializeSharedFields(Opsive.ThirdPersonController.Utility.FindCamera(gameObject).gameObject, this);

            if (m_view.isMine == false)
            {
                Scheduler.Schedule(0.5f, DisableCharacter);
            }
        }

        private void OnEnable()
        {
            RegisterEvents();
        }

        private void OnDisable()
        {
            UnregisterEvents();
        }

        private void Update()
        {
            if (photonView.isMine == false)
            {
                m_animatorMonitor.SetHorizontalInputValue(m_HorizontalMovement);
                m_animatorMonitor.SetForwardInputValue(m_ForwardMovement);
                
                // Eases the IK target toward the received look position. At 60 fps the factor is
                // about 4/60 ≈ 0.067, so each frame closes roughly 7% of the remaining gap between
                // network ticks.
                ikController.m_Target.position = Vector3.Lerp(ikController.m_Target.position, m_targetLookPosition, Time.deltaTime * 4);
            }
        }

        public void SendAnimatorRPC(int stateHash, float normalizedDuration,int layer,float normalizedTime, float speedMultiplier)
        {
        }

        private void RegisterEvents()
        {
          
        }


        private void UnregisterEvents()
        {
            
        }

        private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            // Write and read order must match exactly: horizontal input, forward input, look
            // position, fire look point. The casts on the read side rely on those types.
            if (stream.isWriting)
            {
                stream.SendNext(m_animatorMonitor.HorizontalInputValue);
                stream.SendNext(m_animatorMonitor.ForwardInputValue);
                stream.SendNext(m_TargetLookPosition.Invoke());
                stream.SendNext(m_TargetLookDirectionLookPointSend);
            }
            else
            {
                m_HorizontalMovement = (float)stream.ReceiveNext();
                m_ForwardMovement = (float)stream.ReceiveNext();
                m_targetLookPosition = (Vector3)stream.ReceiveNext();
                m_TargetLookDirectionLookPoint = (Vector3) stream.ReceiveNext();
            }
        }


        /// <summary>
        /// Leaves the remote copy driven only by network data by switching off gameplay input, the
        /// collider, movement, physics, IK target updating and ControllerHandler.
        /// </summary>
        private void DisableCharacter()
        {
            EventHandler.ExecuteEvent(gameObject, "OnAllowGameplayInput", false);
            m_Controller.ForceRootMotion = true;
            m_Controller.CapsuleCollider.enabled = false;
            m_Controller.StopMovement();
            m_Rigidbody.isKinematic = true;
            ikController.updateTarget = false;
            GetComponent<ControllerHandler>().enabled = false;
        }


        [PunRPC]
        public void SyncAnimatorMonitor(string data)
        {
            // Expects five pipe-separated fields in CrossFadeNetwork's parameter order. For
            // example, "123|0.2|0|0|1" cross-fades to state 123 over 0.2 on layer 0 at speed 1.
            // Fewer fields throw, and float.Parse uses the current culture.
            var tempData = data.Split('|');
            m_animatorMonitor.CrossFadeNetwork(int.Parse(tempData[0]), float.Parse(tempData[1]),
                int.Parse(tempData[2]), float.Parse(tempData[3]), float.Parse(tempData[4]));
        }
    }
}
