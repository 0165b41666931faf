/*
 * Camera config holding a single transform that camera modes use as their point.
 */
using UnityEngine;
using FenteRel.ProCamera;

namespace FenteRel.ProCamera
{
    public class SinglePointConfig : CameraConfig
    {
        public Transform point;
    }
}
