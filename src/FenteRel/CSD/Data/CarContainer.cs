/*
 * Lists every car config and wheel rim option as an asset, and finds cars by id with a linear scan
 * that returns the first match. GetSelectedCar also loads that car's prefab from Resources and
 * writes the requested car type onto it.
 */
using System.Collections.Generic;
using FenteRel.CSD.Data;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Purchasing;

namespace FenteRel.CSD.Data
{
    [CreateAssetMenu(menuName ="CSD/Car Container")]
    public class CarContainer : SerializedScriptableObject {

		[TabGroup ("CarConfig")] public List<CarConfig> carConfigs;
        [TabGroup ("WheelRimConfig")] public List<WheelRimConfig> wheelRimConfig;
			

		public CarConfig GetCarConfig(int carId)
		{
			for (int i = 0; i < carConfigs.Count; i++) 
			{
				if (carConfigs [i].id == carId)
					return carConfigs [i];
			}

			return null;
		}

        public int GetIndexOfCar(int carId)
		{
			for (int i = 0; i < carConfigs.Count; i++) 
			{
				if (carConfigs [i].id == carId)
					return i;
			}

			// The default for int is 0, so an unknown id gives the same result as the car at index
			// 0.
			return default;
		}

        public GameObject GetSelectedCar(int selectedCarID, CarType carType)
        {
            for (int i = 0; i < carConfigs.Count; i++) {
                if (carConfigs[i].id == selectedCarID)
                {
                    // The prefab path is "<carName>/<carName>"; if nothing loads, car is null and
                    // the next line throws.
                    GameObject car = Resources.Load<GameObject> (carConfigs [i].carName + "/" + carConfigs [i].carName);

                    // This changes the loaded prefab asset itself, not an instance, so later
                    // instantiations of it carry this car type.
                    car.GetComponent<CarConfigController> ().carType = carType;

                    return car;
                }
            }

            return null;
        }
    }
}
