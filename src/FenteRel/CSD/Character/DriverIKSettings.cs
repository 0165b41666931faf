using UnityEngine;

namespace FenteRel.CSD.Character
{
	public class DriverIKSettings : MonoBehaviour
	{
		public Transform steeringTransform, steeringIkTransform, leftHandTransform, rightHandTransform, leftFootTransform, rightFootTransform, hipTransform, spineTransform, chestTransform;
		internal float maxSteerAngle, steerNormalize;

		/// <summary>
		/// Copies the steering wheel pose onto the IK rig every frame. steeringIkTransform must be
		/// assigned whenever steeringTransform is.
		/// </summary>
		void Update()
		{
			if (steeringTransform)
			{
				//Set the position and rotation of the steering animation prefab
				steeringIkTransform.position = steeringTransform.position;
				// InverseLerp clamps its result, so steerNormalize stays in -1..1 even past
				// maxSteerAngle. If maxSteerAngle is 0 the range collapses.
				steeringIkTransform.rotation = steeringTransform.rotation;
				//Normalize steer rotation for the Local<->World motion blend in animations
				steerNormalize = Mathf.Lerp(-1, 1, Mathf.InverseLerp(-maxSteerAngle, maxSteerAngle, GetAngle(steeringTransform.localEulerAngles.z)));
			}
		}

		/// <summary>
		/// Maps Unity's 0..360 euler value to -180..180, so a slight left turn reads 350 as -10.
		/// </summary>
		float GetAngle(float angle)
		{
			return angle = angle > 180 ? angle - 360 : angle;
		}
    }
}
