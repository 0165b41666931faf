/*
 * Drives a camera zoom state from the player's zoom button. Start caches the camera controller,
 * the named zoom state and, when a character is already attached, that character's input; Update
 * looks the input up later once a character appears and then runs ProcessZoom every frame.
 * ProcessZoom turns button changes into ZoomIn or ZoomOut calls through ToggleZoom, which picks
 * the direction from m_lastZoom, so that flag must stay in step with the applied state. With
 * toggleZoom off the zoom lasts while the button is held; with it on, each press flips it.
 */
using UnityEngine;
using Opsive.ThirdPersonController;
using Opsive.ThirdPersonController.Input;

namespace FenteRel.CharacterController {
    public class CameraZoomHandler : MonoBehaviour {
        [UnityEngine.Tooltip("The camera zoom toggle state. Set to null if the camera should not be able to zoom")]
        [UnityEngine.SerializeField] protected string m_ZoomStateName = "ZoomToggle";
        public bool toggleZoom = false;

        private CameraController m_cameraController;
        private PlayerInput m_input;
        private SharedMethod<string, bool, bool> m_ChangeCameraState;
        private CameraState m_ZoomState;
        /// <summary>
        /// Zoom applied by the last input-driven toggle; ToggleZoom reads it to choose between
        /// zooming in and out.
        /// </summary>
        private bool m_lastZoom = false;
        /// <summary>
        /// Set while the button stays down in toggle mode, so a held button flips the zoom only
        /// once until it is released.
        /// </summary>
        private bool m_zoomInputTrigger = false;

        private void Start() {
            SharedManager.InitializeSharedFields(gameObject, this);
            m_cameraController = this.GetComponent<CameraController>();
            // The character may be given to the camera after this Start (e.g. manual network
            // instantiation); Update then looks its input up.
            if (m_cameraController.Character != null)
                m_input = m_cameraController.Character.GetComponent<PlayerInput>();

            if (!string.IsNullOrEmpty(m_ZoomStateName)) {
                m_ZoomState = m_cameraController.StateWithName(m_ZoomStateName);
                m_lastZoom = false;
            }
        }

        private void Update() {
            // Without a zoom state, for example when the state name is empty, input is never read
            // and the camera never zooms.
            if (m_ZoomState == null) {
                return;
            }
            if (m_input == null) {
                if (m_cameraController.Character == null)
                    return;
                m_input = m_cameraController.Character.GetComponent<PlayerInput>();
            }

            ProcessZoom();
        }

        public void ToggleZoom() {
            if (!m_lastZoom) {
                ZoomIn();
            }
            else
                ZoomOut();
        }

        public void ZoomIn() {
            m_cameraController.ChangeState(m_ZoomState, true);
        }

        public void ZoomOut() {
            m_cameraController.ChangeState(m_ZoomState, false);
        }

        private void ProcessZoom() {
            bool zoom = m_input.GetButton(Constants.ZoomInputName);
            if (toggleZoom){
                if (zoom && m_zoomInputTrigger == false){
                    m_zoomInputTrigger = true;
                    ToggleZoom();
                    // Flipped after ToggleZoom because ToggleZoom must read the old value to pick
                    // the direction.
                    m_lastZoom = !m_lastZoom;
                }
                else if (zoom==false && m_zoomInputTrigger){
                    m_zoomInputTrigger = false;
                }
             }
            // Default will toggle when the input changes.
            else if (zoom != m_lastZoom) {
                ToggleZoom();
                m_lastZoom = zoom;
            }
        }        
    }
}
