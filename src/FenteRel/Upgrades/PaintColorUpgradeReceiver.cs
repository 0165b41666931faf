/*
 * Recolours one material slot of this object's MeshRenderer when a paint colour change is
 * broadcast for the vehicle this object sits under.
 */
using UnityEngine;
using VehiclePhysics;

namespace FenteRel.Upgrades
{
    [DisallowMultipleComponent]
    public class PaintColorUpgradeReceiver : MonoBehaviour
    {
        public int materialIndex;
        
        private MeshRenderer meshRenderer;
        
        private void OnEnable()
        {
            meshRenderer = GetComponent<MeshRenderer>();
            
            // Subscribing in OnEnable and unsubscribing in OnDisable keeps disabled or destroyed
            // receivers off the static event.
            PaintColorUpgrade.onPaintColorValueChanged  += PaintColorUpgrade_OnPaintColorValueChanged;
        }

        private void OnDisable()
        {
            PaintColorUpgrade.onPaintColorValueChanged  -= PaintColorUpgrade_OnPaintColorValueChanged;
        }
        
        private void PaintColorUpgrade_OnPaintColorValueChanged(int carGOInstanceID, Color newColor)
        {
            // The vehicle is looked up on this object or its parents at every event.
            GameObject car = GetComponentInParent<VPVehicleController>().gameObject;
            
            if (car.GetInstanceID() == carGOInstanceID && meshRenderer != null)
            {
                // Renderer.materials hands back this renderer's own material instances;
                // materialIndex must be within its material count.
                meshRenderer.GetComponent<Renderer>().materials[materialIndex].color = newColor;
            }
        }
    }
}
