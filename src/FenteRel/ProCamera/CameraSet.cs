/*
 * Holds an ordered list of camera mode assets and finds one by asset name.
 */
using UnityEngine;

namespace FenteRel.ProCamera
{
    [CreateAssetMenu(menuName = "Pro Camera/Create Camera Set")]
    public class CameraSet : ScriptableObject
    {
        public CameraMode[] cameraModes;

        /// <summary>
        /// Returns the first mode whose name matches exactly and case-sensitively, or null if none
        /// does.
        /// </summary>
        public CameraMode GetCameraModeByName(string name)
        {
            for(int i = 0; i < cameraModes.Length; i++)
            {
                if(cameraModes[i].name.Equals(name))
                {
                    return cameraModes[i];
                }
            }
            return null;
        }
    }
}
