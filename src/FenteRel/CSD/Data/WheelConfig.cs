/*
 * Settings for one wheel axle. Camber, suspension, rim size, tyre height, tyre width and track
 * width each get a min/max range and a default, and there is also a default wheel radius. Two
 * small records pair a name with a wheel texture, or with a rim prefab and its sprite.
 */
using System;
using FenteRel.CSD.Utility;
using Sirenix.OdinInspector;
using UnityEngine;

namespace FenteRel.CSD.Data
{
    [Serializable]
    public class WheelConfig
    {
		[FoldoutGroup ("WheelCamber")] public float defaultWheelCamber;

		/// <summary>
		/// Each new Range starts with both bounds at 0 until they are set in the inspector.
		/// </summary>
		[FoldoutGroup ("Suspension")] public Range suspensionRange = new Range ();
        [FoldoutGroup ("Suspension")] public float defaultSuspension = 0.475f;

        [FoldoutGroup ("RimSize")] public Range rimSizeRange = new Range ();
        [FoldoutGroup ("RimSize")] public float defaultRimSize = 0.4f;

        [FoldoutGroup ("TyreHeight")] public Range tyreHeightRange = new Range ();
        [FoldoutGroup ("TyreHeight")] public float defaultTyreHeight = 0.534f;
        
         [FoldoutGroup ("TyreWidth")] public Range tyreWidthRange = new Range ();
        [FoldoutGroup ("TyreWidth")] public float defaultTyreWidth = 0.43f;
        
         [FoldoutGroup ("TrackWidth")] public Range trackWidthRange = new Range ();
         [FoldoutGroup ("TrackWidth")] public float defaultTrackWidth = 0.23f;
		
		[FoldoutGroup ("WheelCamber")] public Range wheelCamberRange = new Range ();		
		 public float wheelDefaultRadius = 0.39238f;
    }

    [Serializable]
    public class WheelTextureConfig
    {
        public string name;
        public Texture2D wheelTexture;
    }

        [Serializable]
    public class WheelRimConfig
    {
        public string name;
        public GameObject wheelRim;
        public Sprite rimSprite;
    }
}
