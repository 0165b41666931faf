/*
 * Swaps a car's interior model between detail levels at runtime by loading a prefab from
 * Resources, then wires the steering wheel found in it into the vehicle's visual effects and the
 * driver IK settings. Init must run before SetLOD, because it stores the car name that forms the
 * resource path and caches the interior parent and VPVisualEffects that SetLOD and
 * AssignSteeringRef use.
 */
using FenteRel.CSD.Character;
using UnityEngine;
using VehiclePhysics;

namespace FenteRel.CSD.Utility
{
	public class InteriorLODHelper : MonoBehaviour
	{
		public enum InteriorLOD
		{
			None,
			LOD0,
			LOD1,
			LOD2
		};

		private const string prefix = "Interior";

		private VPVisualEffects m_VpVisualEffects;
		private GameObject m_CurrentLODObj;
		private string m_CarName;
		private DriverIKSettings m_DriverIkSettings;
		/// <summary>
		/// Starts at None, the enum's default value, so a SetLOD(None) call before any other level
		/// loads nothing.
		/// </summary>
		private InteriorLOD m_CurrentLOD;
		private Transform interiorParent;
		private Transform doorsParent;

		public void Init (string carName, DriverIKSettings driverIkSettings)
		{
			m_CarName = carName;
			m_DriverIkSettings = driverIkSettings;
			m_VpVisualEffects = GetComponentInParent<VPVisualEffects> ();
			interiorParent = transform.Find (prefix);
			doorsParent = transform.Find ("Doors");
		}

		public void SetLOD (InteriorLOD LODType)
		{
			if (LODType != m_CurrentLOD) {
				// For example, car name "Sedan" with LOD1 gives the path
				// "Sedan/LOD/Interior/InteriorLOD1".
				string path = m_CarName + "/LOD/" + prefix + "/" + prefix + LODType.ToString ();
				try {
					// The level is recorded and the old model destroyed before loading, so if the
					// load throws, the same level requested again is skipped.
					m_CurrentLOD = LODType;
					if (m_CurrentLODObj) {
						Destroy (m_CurrentLODObj);
					}
					// A missing resource makes Resources.Load return null, and Instantiate then
					// throws into the catch below.
					m_CurrentLODObj = Instantiate (Resources.Load<GameObject> (path), transform);
					m_CurrentLODObj.transform.SetParent (interiorParent);
					AssignSteeringRef ();
				} catch (System.Exception) {
					Debug.LogError ("Interior : [" + path + "] not found");
				}
			}
		}

		/// <summary>
		/// Automatically search Tranform with "steering" in it, from current lod object, and assign to m_DriverIkSettings.steeringTransform
		/// </summary>
		private void AssignSteeringRef ()
		{
			Transform steeringObj = null;
			// Only direct children are searched, and the first whose name contains "Steering"
			// (case-sensitive) is used.
			for (int i = 0; i < m_CurrentLODObj.transform.childCount; i++) {
				Transform child = m_CurrentLODObj.transform.GetChild (i);
				if (child.name.Contains ("Steering")) {
					steeringObj = child;
					m_VpVisualEffects.degreesOfRotation = 120;
					m_VpVisualEffects.steeringWheel = steeringObj;
					break;
				}
			}
			// With no match, the IK settings keep whatever steering transform they had before.
			if (steeringObj) {
				m_DriverIkSettings.steeringTransform = steeringObj;
				m_DriverIkSettings.maxSteerAngle = 60;
			}
		}
	}
}
