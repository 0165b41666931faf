using System.Collections.Generic;
using FenteRel.VPExtensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FenteRel.CSD.UI
{
    /// <summary>
    /// Draws a gearbox as one bar per gear, each as long as that gear's top speed at the rev
    /// limiter against the fastest gear's.
    /// </summary>
    public class GearboxDrawer : MonoBehaviour
    {
        public List<Image> gearBars;
        public List<TMP_Text> gearSpeedTexts;

        /// <summary>
        /// Bars past the gearbox's gear count are hidden.
        /// </summary>
        public void Initialize(CarConfigController carConfigController, float[] forwardGearRatios)
        {
            VPVehicleSpecification specification = carConfigController.CarSpecification;
            float wheelRadius = carConfigController.GetMinWheelRadiusFromTyreList();
            float[] speeds = new float[forwardGearRatios.Length];
            float maxSpeed = 0f;
            for (int i = 0; i < speeds.Length; i++)
            {
                speeds[i] = specification.GetTopSpeedAtRPM(specification.LimiterRPM, forwardGearRatios[i], wheelRadius);
                maxSpeed = Mathf.Max(maxSpeed, speeds[i]);
            }

            for (int i = 0; i < gearBars.Count; i++)
            {
                bool used = i < speeds.Length;
                gearBars[i].gameObject.SetActive(used);
                gearSpeedTexts[i].gameObject.SetActive(used);
                if (used)
                {
                    gearBars[i].fillAmount = maxSpeed > 0f ? speeds[i] / maxSpeed : 0f;
                    gearSpeedTexts[i].text = speeds[i].ToString();
                }
            }
        }
    }
}
