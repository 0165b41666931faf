using FenteRel.VPExtensions;

namespace FenteRel.CSD.UI
{
    /// <summary>
    /// Driving HUD: the speedometer shows the given car's speed and RPM, and this view keeps its
    /// gear label up to date every frame.
    /// </summary>
    public class InGameView : View
    {
        public SpeedoMeterSuqare speedoMeter;

        private VPVehicleSpecification m_Vehicle;

        /// <summary>
        /// Ties a HUD that sits outside a UI manager's children to that manager.
        /// </summary>
        public void Init(UIManager uiManager)
        {
            UIManager = uiManager;
        }

        public void SetVehicle(VPVehicleSpecification vehicle)
        {
            m_Vehicle = vehicle;
            speedoMeter.SetVehicleSpecification(vehicle);
        }

        void Update()
        {
            if (m_Vehicle && m_Vehicle.isInit)
            {
                speedoMeter.gearText.text = m_Vehicle.GearString;
            }
        }
    }
}
