/*
 * Plays the particle system mapped to each gear-shift type when DragRaceGameManager raises its
 * static onShiftChange event. It is subscribed only while enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using FenteRel.VPExtensions;

namespace FenteRel.CSD.UI
{
    using Sirenix.OdinInspector;
    using static VPVehicleSpecification;
    public class DragRaceGearShiftFX : SerializedMonoBehaviour
    {
        public Dictionary<GearShiftType, ParticleSystem> shiftParticles;
        private void OnEnable()
        {
            DragRaceGameManager.onShiftChange += DragRaceGameManager_onShiftChange;
        }
        private void OnDisable()
        {
            DragRaceGameManager.onShiftChange -= DragRaceGameManager_onShiftChange;
        }

        void DragRaceGameManager_onShiftChange(GearShiftType type)
        {
            // A type with no dictionary entry throws KeyNotFoundException. Play(true) also starts
            // child particle systems.
            shiftParticles[type].Play(true);
        }
    }
}
