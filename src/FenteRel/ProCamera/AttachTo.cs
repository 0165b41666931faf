using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace FenteRel.ProCamera
{
    [System.Serializable]
    [CreateAssetMenu(menuName = "Pro Camera/Create Camera/Attach To")]
    public class AttachTo : CameraMode
    {
        private Transform attachTarget;

        private SinglePointConfig m_config;

        public override void SetTargetConfig(CameraTargetSetup targetConfig)
        {
            m_config = (SinglePointConfig)targetConfig.TryGetCameraConfig(id);
            if (m_config == null)
            {
                Debug.LogError(name + " : Please set camera config in Camera Target Setup");
                attachTarget = null;
                return;
            }
            attachTarget = m_config.point;
        }

        public override void UpdateMode(Transform self, Transform target)
        {
            if (attachTarget != null)
            {
                target = attachTarget;
            }

            if (target == null) 
            {
                return;
            }

            self.position = target.position;
            self.rotation = target.rotation;
        }
    }
}
