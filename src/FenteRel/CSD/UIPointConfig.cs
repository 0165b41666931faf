/*
 * Holds one inspector-edited UI point: the transforms and key it is found by, its original
 * position and upgrade name, and the camera state and positions used when animating to it. Odin's
 * FoldoutGroup splits the fields into two folds, and startPosition and middlePosition are shown
 * only while animate is true.
 */
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using FenteRel.CSD.UI;
using UnityEngine;

namespace FenteRel.CSD
{
    [System.Serializable]
    public class UIPointConfig
    {
        // point configuration 
        [FoldoutGroup("Point Config")]
        public Transform partParent;
        [FoldoutGroup("Point Config")]
        public Transform target;
        [FoldoutGroup("Point Config")]
        public string targetKey;
        [FoldoutGroup("Point Config")]
        public Vector3 originalPosition;
        [FoldoutGroup("Point Config")]
        public VisualUpgradeName pointName;


        // animations
        
        [FoldoutGroup("Animation Config")]
        public UICameraState uiCameraState;

        [FoldoutGroup("Animation Config")]
        [ShowIf("animate",true)]
        public Vector3 startPosition;
        [FoldoutGroup("Animation Config")]
        [ShowIf("animate", true)]
        public Vector3 middlePosition;

        [FoldoutGroup("Animation Config")]
        public bool animate = true;
    }
}
