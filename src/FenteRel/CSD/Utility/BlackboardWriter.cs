/*
 * Each frame, copies vehicle readings into a shared blackboard under fixed string keys: average
 * forward slip, speed, gear, grounded state, hill and a wheelie value. The components supplying
 * these are looked up once at Start. A rival distance can also be written whenever another caller
 * supplies it, and the blackboard's data is cleared when this object is destroyed.
 */
using FenteRel.VPExtensions;
using UnityEngine;
using FenteRel.ProCamera;

namespace FenteRel.CSD.Utility
{
    public class BlackboardWriter : MonoBehaviour
    {
        public Blackboard blackboard;
        VPVehicleSpecification m_VPSpec;
        VPAeroWheele m_VPAeroWheele;
        // Use this for initialization
        void Start()
        {
            m_VPSpec = GetComponent<VPVehicleSpecification>();
            // Also searches this object itself, so the wheelie component may sit here or on any
            // child.
            m_VPAeroWheele = GetComponentInChildren<VPAeroWheele>();
        }

        // Update is called once per frame
        void Update()
        {
            // Without a vehicle specification these keys are not updated at all.
            if(m_VPSpec)
            {
                blackboard.SetData("ForwardAvgSlip", m_VPSpec.GetAverageForwardSlip());
                blackboard.SetData("Speed", m_VPSpec.SpeedKPHFloat);
                blackboard.SetData("Gear", m_VPSpec.Gear);
                blackboard.SetData("Grounded", m_VPSpec.VehicleGrounded);
                blackboard.SetData("Hill", m_VPSpec.Hill);
            }
            
            if(m_VPAeroWheele)
            {
                blackboard.SetData("Wheele", m_VPAeroWheele.Wheele);
            }
            
        }


        private void OnDestroy()
        {
            blackboard.data.Clear();
        }


        public void WriteRivalDistance(float distance)
        {
            blackboard.SetData("RivalDistance", distance);
        }
    }
}
