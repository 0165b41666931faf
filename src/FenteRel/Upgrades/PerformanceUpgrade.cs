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

        /// <summary>
        /// Adds horsePower to the car's current maximum power and speedLimit (km/h) to its speed
        /// limit; negative values take them away.
        /// </summary>
        protected void AddPower(VPVehicleController car, float horsePower, float speedLimit)
        {
            car.speedControl.speedLimit += speedLimit / 3.6f;
            SetHorsePower(car, car.GetComponent<VPVehicleSpecification>().MaxHorsePower + horsePower);
        }

        /// <summary>
        /// Adds the horse power and speed limit of the levels first..last to the car, times sign.
        /// </summary>
        protected void AddLevels(object upgradable, int first, int last, int sign, System.Func<int, EngineUpgrade.Settings> level)
        {
            float horsePower = 0;
            float speedLimit = 0;
            for (int i = first; i <= last; i++)
            {
                horsePower += level(i).horsePower;
                speedLimit += level(i).speedLimit;
            }

            AddPower(GetCar(upgradable), sign * horsePower, sign * speedLimit);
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
