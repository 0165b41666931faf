/*
 * Base component for per-target camera configs, plus a serializable pairing of an integer key with
 * one config.
 */
using UnityEngine;
using System;
using FenteRel.ProCamera;

namespace FenteRel.ProCamera
{
    public abstract class CameraConfig : MonoBehaviour
    {
    }

    [Serializable]
    public struct CameraConfigData
    {
        public int key;
        public CameraConfig config;

        public CameraConfigData(int key)
        {
            this.key = key;
            this.config = null;
        }
    }
}
