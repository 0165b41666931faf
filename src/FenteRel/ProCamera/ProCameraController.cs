/*
 * Drives a camera transform through an array of camera modes. Update watches the target for
 * changes and reads keys that pick a mode, while LateUpdate applies a pending switch and then
 * calls the active mode's UpdateMode each frame. When a new target appears, the modes can be
 * replaced by the camera set from its CameraTargetSetup, every mode is initialized, a view target
 * is chosen and mode 0 is enabled and reset. A static Instance refers to the controller that awoke
 * most recently.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

namespace FenteRel.ProCamera
{
	[ AddComponentMenu( "Pro Camera/Pro Camera Controller", 50 ) ]
	public class ProCameraController : MonoBehaviour
	{
		/// <summary>
		/// Set in Awake and cleared in OnDestroy, so with several controllers it holds the last one
		/// awoken, and destroying any of them clears it.
		/// </summary>
		public static ProCameraController Instance;

		[ HideInInspector ]
		public int mode = 0;
		public Transform target;
		public KeyCode changeCameraKey = KeyCode.C;
		[ HideInInspector ]
		public CameraMode[] m_cameraModes;

		public CameraModeChangeEvent cameraModeChange = new CameraModeChangeEvent();

		public string CurrentCameraName
		{
			get { return m_cameraModes[ mode ].name; }
		}

		public CameraMode CurrentCameraMode
		{
			get { return m_cameraModes[ mode ]; }
		}

		private Transform m_Transform;
		/// <summary>
		/// Holds the target last handled by MonitorTargetChanges; a mismatch with target means a
		/// new assignment that needs setup.
		/// </summary>
		private Transform m_CurrentTarget;

		/// <summary>
		/// Holds the index of the mode last applied in LateUpdate; when mode differs from it,
		/// LateUpdate performs the switch.
		/// </summary>
		private int m_PrevMode;
		private int m_PrevCustomCamera = -1;

		private CameraTargetSetup m_TargetConfig;
		private Transform m_ViewTarget;
		public Transform ViewTarget
		{
			get { return m_ViewTarget; }
			set { m_ViewTarget = value; }
		}

		private void Awake()
		{
			Instance = this;
		}

		private void OnEnable()
		{
			m_Transform = GetComponent<Transform>();
		}

		/// <summary>
		/// Clearing the current target makes MonitorTargetChanges treat the target as new after
		/// re-enabling, so setup and reset run again.
		/// </summary>
		private void OnDisable()
		{
			m_cameraModes[ mode ].OnDisableMode( m_Transform );
			m_CurrentTarget = null;
			m_ViewTarget = null;
		}

		private void OnDestroy()
		{
			Instance = null;
		}

		private void Update()
		{
			MonitorTargetChanges();

			// The early return means mode hotkeys are not read in a frame where the change key was
			// pressed.
			if( Input.GetKeyDown( changeCameraKey ) )
			{
				NextCameraMode();
				return;
			}
			else
			{
				// If several hotkeys are pressed in one frame, the highest index wins; hotkeys can
				// also pick exclusive modes, which NextCameraMode skips.
				for( int i = 0; i < m_cameraModes.Length; i++ )
				{
					if( Input.GetKeyDown( m_cameraModes[ i ].hotKey ) )
					{
						mode = i;
					}
				}
			}
		}

		private void LateUpdate()
		{
			// mode is a public field, so it can point past the array; nothing is updated then.
			if( mode >= m_cameraModes.Length ) return;

			// The old mode is disabled before the new one is enabled and reset, so state such as
			// an orthographic projection is restored before the next mode starts.
			if( mode != m_PrevMode )
			{
				m_cameraModes[ m_PrevMode ].OnDisableMode( m_Transform );
				m_cameraModes[ mode ].OnEnableMode( m_Transform );
				m_cameraModes[ mode ].ResetMode( m_Transform, m_ViewTarget );
				m_PrevMode = mode;
			}

			m_cameraModes[ mode ].UpdateMode( m_Transform, m_ViewTarget );
		}

		public void SetTarget( Transform target )
		{
			this.target = target;
		}

		/// <summary>
		/// Advances cyclically and skips exclusive modes: with three modes where index 1 is
		/// exclusive, 0 goes to 2 and 2 wraps to 0.
		/// </summary>
		public void NextCameraMode()
		{
			if( !enabled ) return;

			mode++;
			if( mode >= m_cameraModes.Length ) mode = 0;
			while( m_cameraModes[ mode ].exclusive )
			{
				mode++;
				if( mode >= m_cameraModes.Length ) mode = 0;
			}

			// Compares with the last applied mode; m_PrevMode only catches up in LateUpdate. With no
			// target the id is 0, which no object has.
			if( m_PrevMode != mode ) cameraModeChange.Invoke( CurrentCameraMode, target != null ? target.GetInstanceID() : 0 );
		}

		public void ResetCamera()
		{
			if( !enabled ) return;

			m_cameraModes[ mode ].ResetMode( m_Transform, m_ViewTarget );
		}

		public void SetTargetConfig( CameraTargetSetup targetConfig )
		{
			foreach( CameraMode cameraMode in m_cameraModes )
				cameraMode.SetTargetConfig( targetConfig );
		}

		/// <summary>
		/// Selects the first mode with an equal name; with no match mode stays unchanged. The
		/// switch itself happens in the next LateUpdate.
		/// </summary>
		public void EnableCameraMode( string name )
		{
			for( int i = 0; i < m_cameraModes.Length; i++ )
			{
				if( m_cameraModes[ i ].name.Equals( name ) )
				{
					mode = i;
					break;
				}
			}
		}

		private void Initialize()
		{
			mode = 0;

			foreach( CameraMode cameraMode in m_cameraModes )
				cameraMode.Initialize( m_Transform );
		}

		/// <summary>
		/// A new non-null target gets full setup plus a reset. A cleared target only drops the view
		/// target and config, and leaves the modes' own state as it is.
		/// </summary>
		private void MonitorTargetChanges()
		{
			if( target != m_CurrentTarget )
			{
				if( target != null )
				{
					InitializeTargetSetup();
					ResetCamera();
				}
				else
				{
					m_ViewTarget = null;
					m_TargetConfig = null;
				}

				m_CurrentTarget = target;
			}
		}

		private void InitializeTargetSetup()
		{
			m_TargetConfig = target.GetComponent<CameraTargetSetup>();
			// The modes come from the target's camera set; a target without one keeps the current
			// modes. Initialize resets mode to 0.
			if( m_TargetConfig != null ) m_cameraModes = m_TargetConfig.cameraSet.cameraModes;
			Initialize();

			if( m_TargetConfig != null )
			{
				m_ViewTarget = null;
				// The assignment above makes this check always true, so the view target is the
				// setup's lookAtPoint when one is set, or else the target itself.
				if( m_ViewTarget == null )
					m_ViewTarget = m_TargetConfig.lookAtPoint != null ? m_TargetConfig.lookAtPoint : target;

				SetTargetConfig( m_TargetConfig );
			}
			else
			{
				m_ViewTarget = target;
			}

			// Enables mode 0 directly and syncs m_PrevMode, so the next LateUpdate does not treat
			// this as a switch.
			if( mode < m_cameraModes.Length )
			{
				m_cameraModes[ mode ].OnEnableMode( m_Transform );
				m_cameraModes[ mode ].ResetMode( m_Transform, m_ViewTarget );
				m_PrevMode = mode;
			}
		}
	}

	/// <summary>
	/// Passes the newly chosen mode and the target's instance id to listeners.
	/// </summary>
	public class CameraModeChangeEvent : UnityEvent<CameraMode, int>
	{

	}
}
