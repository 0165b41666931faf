using FenteRel.VPExtensions;
using UnityEngine;
using VehiclePhysics;

namespace FenteRel.Upgrades
{
    /// <summary>
    /// Levels that each add their horse power and speed limit to the car (engine tuning, intake),
    /// so the levels add up; level 0 is the stock state.
    /// </summary>
    public abstract class PowerUpgrade : PerformanceUpgrade
    {
        protected abstract EngineUpgrade.Settings Level(int index);

        public override void DoUpgrade(int index, object upgradable, int instanceID)
        {
            AddLevels(upgradable, index, index, 1);
        }

        public override void DoDegrade(int index, object upgradable, int instanceID)
        {
            AddLevels(upgradable, index, index, -1);
        }

        /// <summary>
        /// Adds every level up to index at once.
        /// </summary>
        public override void DoUpgradeTo(int index, object upgradable, int instanceID)
        {
            AddLevels(upgradable, 0, Mathf.Min(index, ItemCount - 1), 1);
        }

        /// <summary>
        /// Adds the horse power and speed limit (km/h) of the levels first..last to the car's
        /// maximum power and speed limit, times sign.
        /// </summary>
        void AddLevels(object upgradable, int first, int last, int sign)
        {
            float horsePower = 0;
            float speedLimit = 0;
            for (int i = first; i <= last; i++)
            {
                horsePower += Level(i).horsePower;
                speedLimit += Level(i).speedLimit;
            }

            VPVehicleController car = GetCar(upgradable);
            car.speedControl.speedLimit += sign * speedLimit / 3.6f;
            SetHorsePower(car, car.GetComponent<VPVehicleSpecification>().MaxHorsePower + sign * horsePower);
        }
    }
}
