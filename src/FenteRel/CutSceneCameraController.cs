/*
 * Drives the intro and finish cut-scene virtual cameras around a race, then hands control back to
 * the main dolly and pro camera. SetCameraTarget must be called first: it aims every camera at the
 * car, shows the first intro camera, and subscribes to gear changes on the car's
 * VPVehicleSpecification. OnDestroy removes that subscription. OnStartTrigger begins cycling the
 * intro cameras. OnFinishTrigger begins the finish cycle only for the locally owned Photon car,
 * and SetMainCamera stops the cycling and hides every cut-scene camera.
 */
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using FenteRel.ProCamera;
using FenteRel.VPExtensions;
using UnityEngine;


namespace FenteRel
{
	public class CutSceneCameraController : MonoBehaviour
	{
		/// <summary>
		/// Set in Awake and cleared in OnDestroy, so the most recently awakened controller is the
		/// one exposed.
		/// </summary>
		public static CutSceneCameraController Instance;

		[FoldoutGroup("Controller Content")]
		public ProCameraController proCamera;

		[FoldoutGroup("Controller Config")]
		public Cinemachine.CinemachineVirtualCamera[] startCutSceneCameras;
		[FoldoutGroup("Controller Config")]
		public Cinemachine.CinemachineVirtualCamera mainDollyCamera;
		[FoldoutGroup("Controller Config")]
		public Cinemachine.CinemachineVirtualCamera[] finishCutSceneCameras;
		[FoldoutGroup("Controller Config")]
		public bool sequencialIntro = true;

		[FoldoutGroup("Controller Config")]
		public bool sequencialFinish;
		[FoldoutGroup("Controller Config")]
		public Vector2 switchTimeRange;
		private string m_MainCameraMode = "SideTrack DragRace";
		private string m_CutSceneCameraMode = "CutScene Camera";
		private VPVehicleSpecification m_VehicleSpecification;
		private SideTrackDollyDragRace m_DollyCamera;

		void Awake()
		{
			Instance = this;
		}
		void OnDestroy()
		{
			if (m_VehicleSpecification != null)
				m_VehicleSpecification.onGearChange -= VehicleSpecification_onGearChange;
			Instance = null;
		}

		public void SetCameraTarget(Transform follow, Transform look)
		{
			proCamera.target = follow;
			proCamera.ViewTarget = look;
			mainDollyCamera.Follow = follow;
			mainDollyCamera.LookAt = look;
			for (int i = 0; i < startCutSceneCameras.Length; i++)
			{
				startCutSceneCameras[i].Follow = follow;
				startCutSceneCameras[i].LookAt = look;
			}
			for (int i = 0; i < finishCutSceneCameras.Length; i++)
			{
				finishCutSceneCameras[i].Follow = follow;
				finishCutSceneCameras[i].LookAt = look;
			}
            // This needs at least one start camera, since it activates index 0.
            StartIntroCutScene();
			// The follow transform must carry a VPVehicleSpecification, because the handler is
			// attached to it right away.
			m_VehicleSpecification = proCamera.target.GetComponent<VPVehicleSpecification>();
			m_VehicleSpecification.onGearChange += VehicleSpecification_onGearChange;
		}

		public void StartIntroCutScene()
		{
			mainDollyCamera.gameObject.SetActive(false);
			// This halts any running camera cycle. Only camera 0 is turned on; other cameras are
			// not hidden here.
			StopAllCoroutines();
			startCutSceneCameras[0].gameObject.SetActive(true);
		}

		public void StartFinishCutScene()
		{
			mainDollyCamera.gameObject.SetActive(false);
			StopAllCoroutines();
			// Started by name, so StopAllCoroutines in the other entry points can halt it.
			StartCoroutine("AnimateCutFinishSceneCameras");
		}

		public void SetMainCamera()
		{
			StopAllCoroutines();
			for (int i = 0; i < startCutSceneCameras.Length; i++)
			{
				startCutSceneCameras[i].gameObject.SetActive(false);
			}
			for (int i = 0; i < finishCutSceneCameras.Length; i++)
			{
				finishCutSceneCameras[i].gameObject.SetActive(false);
			}

			proCamera.gameObject.SetActive(true);
			mainDollyCamera.gameObject.SetActive(true);
			// Enabling proCamera is also what lets gear changes through, because the handler
			// returns early while it is off.
			proCamera.enabled = true;
		}

		public void OnStartTrigger(Collider coll)
		{
			if (coll != null)
			{
				StopAllCoroutines();
				StartCoroutine("AnimateCutIntroSceneCameras");
			}
		}
		public void OnFinishTrigger(Collider coll)
		{
			if (coll != null)
			{
				var photonCarSync = coll.GetComponentInParent<CSD.Network.PhotonCarSync>();
				if (photonCarSync != null && photonCarSync.PhotonView.isMine)
				{
					StartFinishCutScene();
				}
			}
		}

		private void VehicleSpecification_onGearChange(int gear)
		{
			// Gear changes are ignored at 10 km/h or below and for gear 0.
			if(m_VehicleSpecification.SpeedKPH > 10 && gear != 0)
			{
				if(!proCamera.enabled)return;
				if(m_DollyCamera==null)
				{
					// The mode is cast with `as` and cached after the first lookup, so a later
					// camera-mode change is not picked up here.
					m_DollyCamera = proCamera.CurrentCameraMode as SideTrackDollyDragRace;
				}
				m_DollyCamera.OnGearChange(gear);
			}
		}

		IEnumerator AnimateCutIntroSceneCameras()
		{
			int counter = 0;
			while (true)
			{
				// It waits before the first switch, so camera 0, already shown by
				// StartIntroCutScene, holds for one random interval in switchTimeRange.
				yield return new WaitForSeconds(Random.Range(switchTimeRange.x, switchTimeRange.y));
				startCutSceneCameras[counter].gameObject.SetActive(false);
				if (sequencialIntro)
				{
					counter++;
					// Wraps to 1, not 0, so the first start camera is shown only once. With 3
					// cameras the order is 0,1,2,1,2; a single camera stays on 0.
					counter = counter >= startCutSceneCameras.Length ? Mathf.Min(1, startCutSceneCameras.Length - 1) : counter;
				}
				else counter = Random.Range(0, startCutSceneCameras.Length);
				startCutSceneCameras[counter].gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Unlike the intro cycle, this one switches before it waits. With 3 sequential cameras the
		/// order is 1, 2, 0, 1…, and a single camera is hidden and reshown.
		/// </summary>
		IEnumerator AnimateCutFinishSceneCameras()
		{
			int counter = 0;
			while (true)
			{
				finishCutSceneCameras[counter].gameObject.SetActive(false);
				if (sequencialFinish)
				{
					counter++;
					counter = counter >= finishCutSceneCameras.Length ? 0 : counter;
				}
				else counter = Random.Range(0, finishCutSceneCameras.Length);
				finishCutSceneCameras[counter].gameObject.SetActive(true);
				yield return new WaitForSeconds(Random.Range(switchTimeRange.x, switchTimeRange.y));
			}
		}
	}
}
