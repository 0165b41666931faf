/*
 * Applies broadcast paint materials to one material slot of this object's MeshRenderer when the
 * broadcast is for its vehicle. On Start it sets off that same broadcast itself, asking the car
 * config's paint material upgrade to apply the saved material type and body colour, so the car
 * shows its stored paint when it appears. The handler does not swap the material; it copies the
 * shader and a fixed set of properties from the received clone into the existing slot, then
 * destroys the clone.
 */
using FenteRel.CSD;
using UnityEngine;
using VehiclePhysics;

namespace FenteRel.Upgrades
{
    [DisallowMultipleComponent]
    public class PaintMaterialUpgradeReceiver : MonoBehaviour
    {
        public int materialIndex;
        
        private MeshRenderer meshRenderer;

        /// <summary>
        /// Runs after this component's OnEnable, so its own handler is already subscribed when the
        /// upgrade raises the event. Every receiver on the car does this, so the upgrade runs once
        /// per receiver.
        /// </summary>
        private void Start()
        {
            CarConfigController parent = GetComponentInParent<CarConfigController>();

            if (parent)
            {
                // The enum name of the saved material type becomes the material file name under
                // the upgrade's prefix.
                parent.carConfig.paintMaterialUpgrade.DoUpgrade(0, new System.Collections.Generic.Dictionary<string, object>()
                {
                    {"Car", parent.gameObject},
                    {"MaterialName", parent.carConfigData.materialType.ToString()},
                    {"Color", parent.carConfigData.bodyColor}
                }, parent.InstanceID);
            }
        }

        private void OnEnable()
        {
            meshRenderer = GetComponent<MeshRenderer>();

            // Subscribed only while enabled; OnDisable removes it from the static event.
            PaintMaterialUpgrade.onPaintMaterialValueChanged  += PaintMaterialUpgrade_OnPaintMaterialValueChanged;
        }

        private void OnDisable()
        {
            PaintMaterialUpgrade.onPaintMaterialValueChanged  -= PaintMaterialUpgrade_OnPaintMaterialValueChanged;
        }
        
        private void PaintMaterialUpgrade_OnPaintMaterialValueChanged(int carGOInstanceID, Material newMaterial)
        {
            // The vehicle is looked up on this object or its parents at every event.
            GameObject car = GetComponentInParent<VPVehicleController>().gameObject;
            
            if (car.GetInstanceID() == carGOInstanceID && meshRenderer != null)
            {
                // Renderer.materials gives this renderer's own instances, so only this renderer
                // changes; materialIndex must be within its material count.
                Material material = meshRenderer.GetComponent<Renderer>().materials[materialIndex];
                
                // The shader is set first so that the property writes below land on the new
                // shader's properties.
                material.shader = newMaterial.shader;
                
                material.SetColor("_Color", newMaterial.GetColor("_Color"));
                // Only these three properties are checked with HasProperty; the rest are copied
                // unchecked.
                if (newMaterial.HasProperty("_SpecColor"))
                {
                    material.SetColor("_SpecColor", newMaterial.GetColor("_SpecColor"));
                }
                
                if (newMaterial.HasProperty("_Metallic"))
                {
                    material.SetFloat("_Metallic", newMaterial.GetFloat("_Metallic"));
                }
                
                if (newMaterial.HasProperty("_Glossiness"))
                {
                    material.SetFloat("_Glossiness", newMaterial.GetFloat("_Glossiness"));
                }
                
                material.SetFloat("_BumpScale", newMaterial.GetFloat("_BumpScale"));
                material.SetFloat("_Cutoff", newMaterial.GetFloat("_Cutoff"));
                material.SetFloat("_DetailNormalMapScale", newMaterial.GetFloat("_DetailNormalMapScale"));
                material.SetFloat("_DstBlend", newMaterial.GetFloat("_DstBlend"));
                material.SetFloat("_GlossMapScale", newMaterial.GetFloat("_GlossMapScale"));
                material.SetFloat("_GlossyReflections", newMaterial.GetFloat("_GlossyReflections"));
                material.SetFloat("_Mode", newMaterial.GetFloat("_Mode"));
                material.SetFloat("_OcclusionStrength", newMaterial.GetFloat("_OcclusionStrength"));
                material.SetFloat("_Parallax", newMaterial.GetFloat("_Parallax"));
                material.SetFloat("_SmoothnessTextureChannel", newMaterial.GetFloat("_SmoothnessTextureChannel"));
                material.SetFloat("_SpecularHighlights", newMaterial.GetFloat("_SpecularHighlights"));
                material.SetFloat("_SrcBlend", newMaterial.GetFloat("_SrcBlend"));
                material.SetFloat("_UVSec", newMaterial.GetFloat("_UVSec"));
                material.SetFloat("_ZWrite", newMaterial.GetFloat("_ZWrite"));
                material.SetFloat("_SrcBlend", newMaterial.GetFloat("_SrcBlend"));

                // The clone is destroyed once its values are copied, since the slot keeps its own
                // material.
                Destroy(newMaterial);
            }
        }
    }
}
