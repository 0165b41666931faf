/*
 * Runs a helper vehicle that tows a stuck car out. ReuqestForHelp places this car ten units ahead
 * of the target, hinges the target's rigidbody to it, holds full throttle, draws a line between
 * them and disables the manager's VehicleInput. A coroutine waits until the target leaves
 * UltraSoft ground and then moves 20 units. After that, OnHelpDone restores that input, removes
 * the line and joint, and deactivates this car once it is out of view. isReadyForHelp keeps a
 * second request from starting while one is under way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FenteRel.VPExtensions;
using VehiclePhysics;
using FenteRel.CSD;

namespace FenteRel
{
    public class TowCarController : MonoBehaviour
    {
        private OfflineModeGameManager m_OfflineModeGameManager;
        /// <summary>
        /// Fetched on first access and cached; if the cached manager is null or destroyed, the next
        /// access fetches it again.
        /// </summary>
        public OfflineModeGameManager OfflineModeGameManager
        {
            get
            {
                if (!m_OfflineModeGameManager)
                {
                    m_OfflineModeGameManager = Manager.GetManager<OfflineModeGameManager>();
                }
                return m_OfflineModeGameManager;
            }
            set
            {
                m_OfflineModeGameManager = value;
            }
        }
        public VPStandardInput vehicleInputs;
        public Vector3 jointAnchor;
        public Vector3 jointAxis;
        public float connectedMassScale = 4;

        public Rigidbody thisBody;
        public LineRendererController lineRendererController;
        public Transform lineStartPoint;
        GameObject targetCar;
        HingeJoint targetJoint;

        public bool isReadyForHelp = true;
        public bool isVisibleInCamera;
        private void Awake()
        {
            thisBody = GetComponent<Rigidbody>();
            lineRendererController = GetComponent<LineRendererController>();
            vehicleInputs = GetComponent<VPStandardInput>();
        }

        public void ReuqestForHelp(GameObject targetCar)
        {
            // Requests made during a tow are dropped; the flag only returns to true at the end of
            // DisableCar.
            if (isReadyForHelp == false)
            {
                return;
            }
            isReadyForHelp = false;

            gameObject.SetActive(true);
            thisBody.isKinematic = true;

            this.targetCar = targetCar;
            // Placement comes before the joint because the joint's connected anchor is configured
            // automatically from where both bodies are when it is added.
            PlaceCarPosition();
            AddHingeJoint();

            vehicleInputs.externalThrottle = 1;
            vehicleInputs.externalHandbrake = 0;
            thisBody.isKinematic = false;

            SetLineRenderer();
            StartCoroutine("DragCarUntilGoodFriction");

            OfflineModeGameManager.VehicleInput.enabled = false;
        }

        void AddHingeJoint()
        {

            targetJoint = gameObject.AddComponent<HingeJoint>();
            targetJoint.anchor = jointAnchor;
            targetJoint.axis = jointAxis;
            targetJoint.connectedMassScale = connectedMassScale;
            targetJoint.autoConfigureConnectedAnchor = true;
            targetJoint.connectedBody = targetCar.GetComponent<Rigidbody>();
        }

        void SetLineRenderer()
        {
            Transform lineRendererEndPoint = new GameObject("LineRendererEndPoint").transform;
            lineRendererEndPoint.SetParent(targetCar.transform);

            RaycastHit hit;
            Vector3 pointToLook = targetCar.transform.position;
            pointToLook.y += .5f;
            // Aims half a unit above the target's origin; if the ray hits nothing, the end point
            // keeps the world position it was created at.
            if (Physics.Raycast(lineStartPoint.position, (pointToLook - lineStartPoint.position).normalized, out hit, Mathf.Infinity))
            {
                lineRendererEndPoint.position = hit.point;
            }
            lineRendererController.linePoints = new List<Transform>();
            lineRendererController.linePoints.Add(lineStartPoint);
            lineRendererController.linePoints.Add(lineRendererEndPoint);
            lineRendererController.enabled = true;
        }

        void PlaceCarPosition()
        {
            // For a target at the origin facing +Z, this car lands at (0, 0, 10), facing the same
            // way.
            var targetPosition = targetCar.transform.position + targetCar.transform.forward * 10;
            transform.position = targetPosition;
            transform.rotation = targetCar.transform.rotation;
        }

        void OnHelpDone()
        {
            OfflineModeGameManager.VehicleInput.enabled = true;

            // The end point SetLineRenderer put on the towed car.
            Destroy(lineRendererController.linePoints[1].gameObject);
            lineRendererController.linePoints = new List<Transform>();
            lineRendererController.enabled = false;
            Destroy(targetJoint);
            targetCar = null;
            StartCoroutine("DisableCar");
        }

        IEnumerator DisableCar()
        {
            // Polls each frame; RenderController clears isVisibleInCamera when this car's renderer
            // is out of every camera's view.
            while (isVisibleInCamera)
            {
                yield return 0;
            }

            isReadyForHelp = true;
            gameObject.SetActive(false);
        }

        IEnumerator DragCarUntilGoodFriction()
        {
            yield return 0;
            VPVehicleFriction vehicleFriction = targetCar.GetComponent<VPVehicleFriction>();
            Vector3 lastStuckedPosition = targetCar.transform.position;

            // lastStuckedPosition follows the target while it is on UltraSoft ground; e.g. if its
            // last soft-ground position is (0, 0, 5), the next loop ends once it is 20 units from
            // there.
            while (vehicleFriction.GetCurrentGroudMaterial().groundType == GroundType.UltraSoft)
            {
                lastStuckedPosition = targetCar.transform.position;
                yield return 0;
            }
            while (Vector3.Distance(lastStuckedPosition, targetCar.transform.position) < 20)
            {
                yield return 0;
            }

            OnHelpDone();
        }
    }
}
