using System.Collections.Generic;
using FenteRel.VPExtensions;
using VehiclePhysics;

namespace FenteRel.Upgrades
{
    /// <summary>
    /// The base of the engine and its performance upgrades. Each changes the settings of the car
    /// handed to it as {"Car": VPVehicleController}. A power change goes through the car's
    /// VPVehicleSpecification, which finds in the background the peak torque that gives the wanted
    /// horse power; isUpgradedTo turns true once the specifications are refreshed.
    /// </summary>
    public abstract class PerformanceUpgrade : Upgrade
    {
        protected static VPVehicleController GetCar(object upgradable)
        {
            return (VPVehicleController) ((Dictionary<string, object>) upgradable)["Car"];
        }

        protected void SetHorsePower(VPVehicleController car, float horsePower)
        {
            isUpgradedTo = false;
            VPVehicleSpecification specification = car.GetComponent<VPVehicleSpecification>();
            VPVehicleSpecification.PeakTorqueCalculated onPeakTorque = null;
            onPeakTorque = peakTorque =>
            {
                specification.OnPeakTorqueCalculated -= onPeakTorque;
                car.engine.peakRpmTorque = peakTorque;
                RefreshSpecifications(specification);
            };
            specification.OnPeakTorqueCalculated += onPeakTorque;
            specification.GetPeakTorqueBackground(horsePower);
        }

        /// <summary>
        /// Recomputes the car's engine figures and shift ranges and tells the specification's
        /// listeners, then marks this upgrade done.
        /// </summary>
        protected void RefreshSpecifications(VPVehicleSpecification specification)
        {
            isUpgradedTo = false;
            VPVehicleSpecification.RefreshCarSpecifications onRefresh = null;
            onRefresh = () =>
            {
                specification.onRefreshCarSpecifications -= onRefresh;
                isUpgradedTo = true;
            };
            specification.onRefreshCarSpecifications += onRefresh;
            specification.Refresh();
        }
    }
}
