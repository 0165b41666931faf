using UnityEngine;
using VehiclePhysics;

namespace FenteRel.VPExtensions
{
    /// <summary>
    /// The ground under the car. With CustomSplatMap the scene's splat map gives each grounded wheel
    /// a ground material; the wheels sink into it when enableGroundPenetration is set, and with
    /// addCustomeForce soft ground holds the car back in proportion to its speed. With VPPDefault
    /// the vehicle's own ground handling is left alone and the ground counts as the first material.
    /// </summary>
    public class VPVehicleFriction : VehicleBehaviour
    {
        [System.Serializable]
        public class GroundMaterial
        {
            public GroundType groundType;
            public float drag;          // deceleration in m/s^2 per m/s of speed
            public float penetration;   // m the wheels sink in
        }

        public FrictionType frictionType = FrictionType.CustomSplatMap;
        public bool enableGroundPenetration;
        public bool addCustomeForce = true;
        public Texture2D currentSplatTexture;

        /// <summary>
        /// One material per splat channel: red, green, blue, alpha.
        /// </summary>
        public GroundMaterial[] groundMaterials =
        {
            new GroundMaterial { groundType = GroundType.Hard, drag = 0f, penetration = 0f },
            new GroundMaterial { groundType = GroundType.Soft, drag = 0.3f, penetration = 0.04f },
            new GroundMaterial { groundType = GroundType.UltraSoft, drag = 1.5f, penetration = 0.1f },
        };

        private GroundMaterial m_CurrentMaterial;
        private int[] m_WheelsOnMaterial = new int[0];

        /// <summary>
        /// Call after frictionType, the splat texture and the flags are set: the splat texture
        /// becomes the scene's ground map.
        /// </summary>
        public void Init()
        {
            if (frictionType == FrictionType.CustomSplatMap)
                TerrainSurface.splatMap = currentSplatTexture;

            m_CurrentMaterial = groundMaterials[0];
            m_WheelsOnMaterial = new int[groundMaterials.Length];
        }

        /// <summary>
        /// The material under most grounded wheels at the last physics step; it stays as it was
        /// while the car is in the air.
        /// </summary>
        public GroundMaterial GetCurrentGroudMaterial()
        {
            return m_CurrentMaterial ?? groundMaterials[0];
        }

        public override void FixedUpdateVehicle()
        {
            if (frictionType != FrictionType.CustomSplatMap || currentSplatTexture == null || m_WheelsOnMaterial.Length == 0)
                return;

            System.Array.Clear(m_WheelsOnMaterial, 0, m_WheelsOnMaterial.Length);
            bool grounded = false;
            foreach (VehicleBase.WheelState wheel in vehicle.wheelState)
            {
                if (!wheel.grounded || wheel.wheelCol == null)
                    continue;

                int index = Mathf.Min(TerrainSurface.GetMainTexture(wheel.wheelCol.visualHit.point), groundMaterials.Length - 1);
                m_WheelsOnMaterial[index]++;
                grounded = true;

                if (enableGroundPenetration)
                    wheel.wheelCol.groundPenetration = groundMaterials[index].penetration;
            }

            if (grounded)
            {
                int most = 0;
                for (int i = 1; i < m_WheelsOnMaterial.Length; i++)
                {
                    if (m_WheelsOnMaterial[i] > m_WheelsOnMaterial[most])
                        most = i;
                }
                m_CurrentMaterial = groundMaterials[most];
            }

            Rigidbody body = vehicle.cachedRigidbody;
            if (addCustomeForce && grounded && body != null && m_CurrentMaterial.drag > 0f)
            {
                Vector3 velocity = body.velocity;
                velocity.y = 0f;
                body.AddForce(-velocity * m_CurrentMaterial.drag * body.mass);
            }
        }
    }
}
