/*
 * Camera mode that trails a target horizontally at a set distance and a damped height, turning
 * toward the target's smoothed horizontal direction of travel, or toward its facing when
 * followVelocity is off. It estimates velocity from the change in position divided by unscaled
 * frame time, so the camera keeps following while the time scale is zero. ResetMode seeds the
 * stored position, velocity and angle so the next frame does not see a jump.
 */
using UnityEngine;
using System;

namespace FenteRel.ProCamera
{
	[ Serializable ]
	[ CreateAssetMenu( menuName = "Pro Camera/Create Camera/Smooth Follow Pro" ) ]
	public class SmoothFollowPro : CameraMode
	{
		[ Space( 5 ) ]
		public float distance = 10.0f;
		public float height = 5.0f;
		public float heightMultiplier = 0.5f;
		[ Space( 5 ) ]
		public float heightDamping = 2.0f;
		public float rotationDamping = 3.0f;
		[ Space( 5 ) ]
		public bool followVelocity = true;
		public float velocityDamping = 5;

		private Vector3 m_smoothLastPos = Vector3.zero;
		private Vector3 m_smoothVelocity = Vector3.zero;

		private float m_smoothTargetAngle;

		private float wantedHeight;
		private float currentRotationAngle;
		private float currentHeight;
		private Quaternion currentRotation;

		private Vector3 temp;

		public override void SetTargetConfig( CameraTargetSetup targetConfig )
		{
			// Do nothing
		}

		public override void ResetMode( Transform self, Transform target )
		{
			if( target == null ) return;

			// Seeding with the current position makes the first velocity estimate zero rather than
			// a jump from an old position, while forward * 2 gives an initial heading.
			m_smoothLastPos = target.position;
			m_smoothVelocity = target.forward * 2;
			m_smoothTargetAngle = target.eulerAngles.y;
		}

		public override void UpdateMode( Transform self, Transform target )
		{
			if( target == null ) return;

			// Calculate velocity
			Vector3 velocity = ( target.position - m_smoothLastPos ) / Time.unscaledDeltaTime;
			// Only horizontal motion steers the camera; vertical speed is dropped before the
			// magnitude check.
			m_smoothLastPos = target.position;
			velocity.y = 0;

			// Smooth velocity
			if( velocity.magnitude > 1 )
			{
				m_smoothVelocity = Vector3.Lerp( m_smoothVelocity, velocity, velocityDamping * Time.unscaledDeltaTime );
				// Atan2(x, z) gives the yaw measured from +Z toward +X, matching Unity's Y euler
				// angle; a velocity of (1,0,1) gives 45 degrees.
				m_smoothTargetAngle = Mathf.Atan2( m_smoothVelocity.x, m_smoothVelocity.z ) * Mathf.Rad2Deg;
			}

			// Lock rotation to player's direction
			if( !followVelocity ) 
				m_smoothTargetAngle = target.eulerAngles.y;

			// Calculate the current rotation angles
			wantedHeight = target.position.y + height;
			currentRotationAngle = self.eulerAngles.y;
			currentHeight = self.position.y;

			// Damp the rotation around the y-axis
			currentRotationAngle = Mathf.LerpAngle( currentRotationAngle, m_smoothTargetAngle, rotationDamping * Time.unscaledDeltaTime );

			// Damp the height
			currentHeight = Mathf.Lerp( currentHeight, wantedHeight, heightDamping * Time.unscaledDeltaTime );

			// Convert the angle into a rotation
			currentRotation = Quaternion.Euler( 0, currentRotationAngle, 0 );

			// Set the position of the camera
			self.position = target.position;
			// Places the camera distance units behind the target along the damped yaw; the height
			// is then replaced by the damped value.
			self.position -= currentRotation * Vector3.forward * distance;

			// Set the height of the camera
			temp = self.position;
			temp.y = currentHeight;
			self.position = temp;

			// Always look at the player
			self.LookAt( target.position + Vector3.up * height * heightMultiplier );
		}
	}
}
