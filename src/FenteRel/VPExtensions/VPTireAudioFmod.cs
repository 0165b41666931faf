/*
 * Drives two FMOD tire events, a rolling sound and a skid sound, from the vehicle's wheel states.
 * PlaySound attaches both events to the vehicle transform and starts them, and StopSound stops
 * both on disable. startOnEnable decides whether enabling also starts them. Every unpaused frame,
 * ProcessTireAudio turns grounded-wheel speed into a smoothed volume and weighted forward slip
 * into a skid amount, then writes both as event parameters. Tire holds the events and the tuning
 * ranges read here.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.Events;
using VehiclePhysics;
using FenteRel.CSD.Utility;

namespace FenteRel.VPExtensions
{
    public class VPTireAudioFmod : VehicleBehaviour
    {
        public bool startOnEnable = false;

        public Tire tire = new Tire();
        /// <summary>
        /// NonSerialized keeps these out of saved inspector data, so the initialisers supply their
        /// values unless code assigns them.
        /// </summary>
        [NonSerialized]
        public float offroadSpeedChangeRate = 20f;
        [NonSerialized]
        public float offroadCutoutSpeed = 0.02f;
        private float m_offroadSpeed = 0f;

        public override void OnEnableVehicle()
        {
            if (startOnEnable)
                PlaySound();
        }

        public override void OnDisableVehicle()
        {
            StopSound();
        }

        public override void UpdateVehicle()
        {
            if (!vehicle.paused)
            {
                ProcessTireAudio();
            }
        }

        public void PlaySound()
        {
            tire.tireEvent.soundAttachTransform = vehicle.cachedTransform;
            tire.tireSkidEvent.soundAttachTransform = vehicle.cachedTransform;

            tire.tireEvent.PlayEvent();
            tire.tireSkidEvent.PlayEvent();
        }

        public void StopSound()
        {
            tire.tireEvent.StopEvent();
            tire.tireSkidEvent.StopEvent();
        }

        private void ProcessTireAudio()
        {
            float offroadSpeed = 0;
            int numWheelsGrounded = 0;
            float fSlipVal;
            float skid = 0;

            for (int i = 0; i < vehicle.wheelState.Length; i++)
            {
                VehicleBase.WheelState wheelState = vehicle.wheelState[i];

                if (wheelState.grounded)
                {
                    // Each grounded wheel adds its contact speed plus its absolute longitudinal
                    // slip.
                    offroadSpeed += wheelState.wheelVelocity.magnitude + Mathf.Abs(wheelState.tireSlip.y);

                    // Forward slip is weighted by the wheel's share of load and mapped onto
                    // skidForwardSlip. With the default 12..20 range, a slip of 16 at weight ratio
                    // 1 gives 0.5.
                    fSlipVal = Mathf.InverseLerp(tire.skidForwardSlip.x, tire.skidForwardSlip.y, Mathf.Abs(wheelState.tireSlip.y) * wheelState.weightRatio);
                    skid +=  fSlipVal;
                    numWheelsGrounded++;
                }
            }

            // Averages over grounded wheels; with none grounded the sum stays 0.
            if(numWheelsGrounded > 1)
                offroadSpeed /= numWheelsGrounded;
            // Smoothing scaled by frame time: at rate 20 and 0.016 s per frame, the value moves
            // 32% of the way to the target each frame. Lerp clamps the step so it never passes the
            // target.
            m_offroadSpeed = Mathf.Lerp(m_offroadSpeed, offroadSpeed, offroadSpeedChangeRate * Time.deltaTime);

           // Divides by all wheels, not just grounded ones, so airborne wheels lower the skid
           // amount, and the result stays within 0..1.
           skid  /= vehicle.wheelCount;
            float speedRatio;
            float volume;
            // Below minSpeed the volume ramps from zero at offroadCutoutSpeed up to minVolume at
            // minSpeed, and from there up to maxVolume at maxSpeed.
            if (m_offroadSpeed < tire.minSpeed)
            {
                speedRatio = Mathf.InverseLerp(offroadCutoutSpeed, tire.minSpeed, m_offroadSpeed);
                volume = Mathf.Lerp(0f, tire.minVolume, speedRatio);
            }
            else
            {
                // Example with the defaults: a speed of 10.5 gives ratio 0.5 and volume 0.45.
                speedRatio = Mathf.InverseLerp(tire.minSpeed, tire.maxSpeed, m_offroadSpeed);
                volume = Mathf.Lerp(tire.minVolume, tire.maxVolume, speedRatio);
            }

            if (tire.tireEvent.Event.isValid())
            {
                tire.tireEvent.Event.setParameterValue("Volume", volume);
            }
            if (tire.tireSkidEvent.Event.isValid())
            {
              
                // Lerp over 0..1 of InverseLerp over 0..1 works out to the skid value clamped to
                // 0..1.
                tire.tireSkidEvent.Event.
                    setParameterValue("Skid", Mathf.Lerp(0, 1, Mathf.InverseLerp(0, 1, skid)));

                tire.tireSkidEvent.Event.setParameterValue("Type", 1);
            }
        }
    }

    [Serializable]
    public class Tire
    {
        public VPFmodSoundEvent tireEvent;
        public VPFmodSoundEvent tireSkidEvent;

        public float minSpeed = 1.0f;
        public float maxSpeed = 20.0f;
        [Range(0, 1f)]
        public float minVolume = 0.3f;
        [Range(0, 1f)]
        public float maxVolume = 0.6f;

        public Vector2 skidCombinedSlip = new Vector2(1, 20);
        public Vector2 skidSidewaySlip = new Vector2(2, 7);
        public Vector2 skidForwardSlip = new Vector2(12, 20);
    }

    [Serializable]
    public class TireSkid
    {
        public VPFmodSoundEvent tireSkidEvent;

        public Vector2 skidCombinedSlip = new Vector2(1, 20);
        public Vector2 skidSidewaySlip = new Vector2(2, 7);
        public Vector2 skidForwardSlip = new Vector2(12, 20);
    }

}
