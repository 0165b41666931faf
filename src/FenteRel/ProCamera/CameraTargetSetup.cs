/*
 * Holds per-target camera data (a camera set, a look-at point and a list of configs keyed by int),
 * which callers search linearly by key.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FenteRel.ProCamera
{
	[ AddComponentMenu( "Vehicle Camera/Camera Target Setup", 51 ) ]
	public class CameraTargetSetup : MonoBehaviour
	{
		public CameraSet cameraSet;
		public Transform lookAtPoint;

		public List<CameraConfigData> cameraConfigs = new List<CameraConfigData>();

		/// <summary>
		/// Returns the config of the first entry whose key matches, or null when none does; with
		/// duplicate keys the later entries are never reached.
		/// </summary>
		public CameraConfig TryGetCameraConfig( int key )
		{
			for( int i = 0; i < cameraConfigs.Count; i++ )
			{
				CameraConfigData configData = cameraConfigs[ i ];
				if( configData.key.Equals( key ) ) return cameraConfigs[ i ].config;
			}

			return null;
		}

		/// <summary>
		/// Does the same search as TryGetCameraConfig but returns the list index, or -1 when no key
		/// matches.
		/// </summary>
		public int TryGetCameraConfigIndex( int key )
		{
			for( int i = 0; i < cameraConfigs.Count; i++ )
			{
				CameraConfigData configData = cameraConfigs[ i ];
				if( configData.key.Equals( key ) ) return i;
			}

			return -1;
		}
	}
}
