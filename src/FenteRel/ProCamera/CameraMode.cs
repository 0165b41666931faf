/*
 * Base camera mode asset whose empty virtual hooks subclasses override; in the subclasses here,
 * Initialize runs before SetTargetConfig, which looks up a config by id.
 */
using System;
using UnityEngine;

namespace FenteRel.ProCamera
{
    public class CameraMode : ScriptableObject
    {
        [HideInInspector]
        public int id;

        public KeyCode hotKey;

        [Tooltip("Required camera config point that need to be set in Camera Target Setup as well")]
        public bool requiredConfig;

        [Tooltip("Exclusive mode need to be enable manually and not included when calling next camera change")]
        public bool exclusive;

        /// <summary>
        /// Not serialized, so it is not saved with the asset; subclasses set it once configured.
        /// </summary>
        [NonSerialized]
        internal bool m_init;


        public virtual void SetTargetConfig(CameraTargetSetup targetConfig)
        {
        }

        public virtual void Initialize(Transform self)
        {
        }

        public virtual void OnEnableMode(Transform self)
        {
        }
        public virtual void ResetMode(Transform self, Transform target)
        {
        }

        public virtual void UpdateMode(Transform self, Transform target)
        {
        }

        public virtual void OnDisableMode(Transform self)
        {
        }

        /// <summary>
        /// A null or empty axis name yields 0 without querying the Input system.
        /// </summary>
        public static float GetInputForAxis(string axisName)
        {
            if (!string.IsNullOrEmpty(axisName))
            {
                return Input.GetAxis(axisName);
            }
            else
            {
                return 0f;
            }
        }
    }
}
