/*
 * Camera mode that views a config-supplied point from a fixed angle and distance, using an
 * orthographic projection by default. The target's rigidbody speed, converted to km/h, widens the
 * orthographic size and pushes the aim point ahead along the point's forward. The position follows
 * through an exponential smoothing step that keeps the past camera and target positions between
 * frames. The point comes only from SetTargetConfig, so UpdateMode does nothing until a
 * SinglePointConfig with this mode's id is found.
 */
using UnityEngine;
using System;

namespace FenteRel.ProCamera
{
	[ Serializable ]
	[ CreateAssetMenu( menuName = "Pro Camera/Create Camera/Top Down" ) ]
	public class TopDown : CameraMode
	{
		public float maximumZDistanceOffset = 10f;
		public float topCameraDistance = 100;
		public bool useOrthographic = true;
		public float minimumOrtSize = 10;
		public float maximumOrtSize = 20;
		public Vector3 topCameraAngle = new Vector3( 45, 45, 0 );

		private float distanceOffset;
		private Vector3 m_targetPosition = Vector3.zero;
		private Vector3 m_pastFollowerPosition = Vector3.zero;
		private Vector3 m_pastTargetPosition = Vector3.zero;

		private Camera m_camera;
		private Rigidbody m_rigidbody;
		private Transform m_self;
		private Transform m_target;

		private SinglePointConfig m_config;

		private float m_prevFieldOfView;

		private float Speed
		{
			// Multiplying m/s by 3.6 gives km/h; without a rigidbody the speed is 0.
			get { return m_rigidbody != null ? m_rigidbody.velocity.magnitude * 3.6f : 0; }
		}

		/// <summary>
		/// Runs from the controller's Initialize during target setup. It finds the camera on self
		/// or its children, saves the field of view for OnDisableMode, and looks for a rigidbody on
		/// the controller's target or its parents.
		/// </summary>
		public override void Initialize( Transform self )
		{
			m_self = self;
			m_camera = self.GetComponent<Camera>();
			if( m_camera == null ) m_camera = self.GetComponentInChildren<Camera>();

			m_prevFieldOfView = m_camera.fieldOfView;

			var controller = self.GetComponent<ProCameraController>();
			if( controller != null && controller.target != null )
			{
				m_rigidbody = controller.target.GetComponent<Rigidbody>();
				if( m_rigidbody == null )
					m_rigidbody = controller.target.GetComponentInParent<Rigidbody>();
			}
		}

		public override void OnEnableMode( Transform self )
		{
			// Use orthographic camera
			m_camera.orthographic = useOrthographic;
		}

		public override void OnDisableMode( Transform self )
		{
			// Go back to perspective camera
			if( useOrthographic ) m_camera.orthographic = false;
			m_camera.fieldOfView = m_prevFieldOfView;
		}

		public override void SetTargetConfig( CameraTargetSetup targetConfig )
		{
			// Looks up the config whose key equals this mode's id.
			m_config = targetConfig.TryGetCameraConfig( id ) as SinglePointConfig;
			if( m_config == null )
			{
				Debug.LogError( name + " : Please set camera config in Camera Target Setup" );
				m_target = null;
				return;
			}
			else
			{
				m_target = m_config.point;
			}
		}

		public override void UpdateMode( Transform self, Transform target )
		{
			if( m_target == null ) return;

			// Get target position
			m_targetPosition = m_target.position;
			// Uses distanceOffset from the previous frame, because it is recomputed only below.
			m_targetPosition += m_target.rotation * Vector3.forward * distanceOffset;

			// Calculate FOV distance
			distanceOffset = Mathf.Lerp( 0, maximumZDistanceOffset, Mathf.Abs( Speed ) / 100 );

			// Calculate ortographic size
			float ortSize = Mathf.Lerp( minimumOrtSize, maximumOrtSize, Mathf.Abs( Speed ) / 100 );
			m_camera.orthographicSize = ortSize;

			// Put camera on position
			m_self.position = SmoothApproach( m_pastFollowerPosition, m_pastTargetPosition, m_targetPosition, Mathf.Clamp( 0.5f, Mathf.Abs( Speed ), float.PositiveInfinity ) );
			m_self.rotation = Quaternion.Euler( topCameraAngle );

			// Stored before the pull-back, so smoothing works on positions near the point and not
			// on the distant camera.
			m_pastFollowerPosition = m_self.position;
			m_pastTargetPosition = m_targetPosition;

			// Pulls back along the camera's own forward; self is the same transform as m_self,
			// whose rotation was just set.
			m_self.position += self.forward * -topCameraDistance;
		}

		/// <summary>
		/// The gap between follower and target decays by exp(-f) each frame, with v correcting for
		/// target motion. For a still target with a gap of 10 and f = 0.1, the new gap is about
		/// 9.05. Any zero-vector input, such as the stored positions before the first frame,
		/// returns the current position.
		/// </summary>
		Vector3 SmoothApproach( Vector3 pastPosition, Vector3 pastTargetPosition, Vector3 targetPosition, float delta )
		{
			if( float.IsNaN( delta ) || float.IsInfinity( delta ) || pastPosition == Vector3.zero || pastTargetPosition == Vector3.zero || targetPosition == Vector3.zero ) 
				return m_self.position;

			var f = Time.deltaTime * delta;
			// Paused (time scale 0): no time passes, so the camera keeps its last place.
			if( f == 0 ) return pastPosition;
			var v = ( targetPosition - pastTargetPosition ) / f;
			var p = pastPosition - pastTargetPosition + v;
			return targetPosition - v + p * Mathf.Exp( -f );
		}
	}
}
