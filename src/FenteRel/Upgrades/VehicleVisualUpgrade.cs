using UnityEngine;

namespace FenteRel.Upgrades
{
    /// <summary>
    /// One kind of visual part (body, hoods, tires...) with its choices; index picks the part.
    /// A car that cannot take these parts (e.g. a hood over a tall engine) is marked with
    /// SetSupported, and OnSupported tells its listeners so they remove or restore the part.
    /// </summary>
    [CreateAssetMenu(menuName = "Upgrades/Vehicle Visual Upgrade")]
    public class VehicleVisualUpgrade : Upgrade
    {
        public delegate void Supported(bool supported, int instanceID);

        public event Supported OnSupported;

        public VehiclePartUpgrade[] parts = new VehiclePartUpgrade[0];

        public override int ItemCount
        {
            get { return parts.Length; }
        }

        public override object Items
        {
            get { return parts; }
        }

        public override void DoUpgrade(int index, object upgradable, int instanceID)
        {
            parts[index].DoUpgrade(index, upgradable, instanceID);
        }

        public override void DoDegrade(int index, object upgradable, int instanceID)
        {
            parts[index].DoDegrade(index, upgradable, instanceID);
        }

        /// <summary>
        /// Marks every part as supported or not on the car, before OnSupported is raised so that a
        /// listener placing the part again passes the parts' own check. Raised only on a change,
        /// so a part is never removed or placed twice.
        /// </summary>
        public void SetSupported(bool supported, int instanceID)
        {
            bool wasSupported = !m_Supported.ContainsKey(instanceID) || m_Supported[instanceID];
            m_Supported[instanceID] = supported;
            foreach (VehiclePartUpgrade part in parts)
            {
                part.m_Supported[instanceID] = supported;
            }

            if (wasSupported != supported && OnSupported != null)
            {
                OnSupported(supported, instanceID);
            }
        }
    }
}
