/*
 * Material panel whose buttons each pass one fixed material name to CarPaintView.OnChangeMaterial,
 * which previews the material and commits it at once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FenteRel.CSD.UI
{
    public class MaterialSettingsView : View
    {
        private CarPaintView carPaintView;
        public override void Show(bool isOptionalTween = false)
        {
            base.Show(isOptionalTween);
            // Looked up on Show, so the buttons depend on Show having run first.
            carPaintView = GarageUIManager.GetView<CarPaintView>();
        }

        public void OnChromeButton()
        {
            Debug.Log("OnChromeButton");
            // The name is passed on unchanged into the upgrade data and to OnCarPaintValueChanged.
            carPaintView.OnChangeMaterial("Chrome");
        }

        public void OnMetallicButton()
        {
            Debug.Log("OnMetallicButton");
            carPaintView.OnChangeMaterial("Metallic");
        }

        public void OnClearCoatButton()
        {
            Debug.Log("OnClearCoatButton");
            carPaintView.OnChangeMaterial("ClearCoat");
        }

        public void OnGlossButton()
        {
            Debug.Log("OnGlossButton");
            carPaintView.OnChangeMaterial("Glossy");
        }

        public void OnSatinButton()
        {
            Debug.Log("OnSatinButton");
            carPaintView.OnChangeMaterial("Satin");
        }

        public void OnMatteButton()
        {
            Debug.Log("OnMatteButton");
            carPaintView.OnChangeMaterial("Matte");
        }
    }
}
