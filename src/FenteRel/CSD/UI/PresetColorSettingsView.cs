/*
 * Lets the player repaint the car body from random preset swatches or a colour palette, previewing
 * each choice through CarPaintView and saving the last one when the view hides. Show records the
 * current body colour, looks up CarPaintView and subscribes to ColorPalette's static events; Hide
 * saves the colour and unsubscribes. The palette handlers call carPaintView, which holds a view
 * only between Show and Hide, the same span as the subscription.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using FenteRel.CSD;
using FenteRel.CSD.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace FenteRel.CSD.UI
{
    public class PresetColorSettingsView : View
    {
        public List<Color> presetColorList = new List<Color>();
        public List<Image> presetColorImageList = new List<Image>();

        private CarPaintView carPaintView;
        private Color lastSelectedColor;

        public override void Show(bool isOptionalTween = false)
        {
            base.Show(isOptionalTween);

            // Seeding with the current colour means that hiding without any pick saves the body
            // colour unchanged.
            lastSelectedColor = View.GarageCarManager.carConfigController.carConfigData.bodyColor;
            carPaintView = GarageUIManager.GetView<CarPaintView>();
            SetDefaultColorList();

            ColorPalette.onColorChanged += ColorPalette_OnColorChanged;
            ColorPalette.onColorPalettePointerUp += ColorPalette_OnColorPalettePointerUp;
        }

        public override void Hide(bool isOptionalTween = false)
        {
            base.Hide(isOptionalTween);
            // Hide can run before any Show has set carPaintView, or again once hidden; the save is
            // skipped while it is unset, so a stale pick never overwrites a newer colour.
            if (carPaintView)
            {
                carPaintView.SaveCarColorConfig(lastSelectedColor);
                carPaintView = null;
            }
            ColorPalette.onColorChanged -= ColorPalette_OnColorChanged;
            ColorPalette.onColorPalettePointerUp -= ColorPalette_OnColorPalettePointerUp;
        }

        private void ColorPalette_OnColorChanged(Color newColor)
        {
            lastSelectedColor = newColor;
            carPaintView.OnChangeColor(newColor);
        }

        private void ColorPalette_OnColorPalettePointerUp(Color newColor)
        {
            lastSelectedColor = newColor;
            carPaintView.OnChangeColor(newColor);
        }

        /// <summary>
        /// Replaces the list with 5 to 9 random HSV colours on every Show, since Range's int upper
        /// bound is exclusive; presetColorImageList needs at least 9 images to cover the largest
        /// count.
        /// </summary>
        private void SetDefaultColorList()
        {
            presetColorList = new List<Color>();

            int colorCount = UnityEngine.Random.Range(5, 10);
            for (int j = 0; j < colorCount; j++)
            {
                presetColorList.Add(UnityEngine.Random.ColorHSV());
            }
            SetPresetImageColor();
        }

        private void SetPresetImageColor()
        {
            for (int i = 0; i < presetColorList.Count; i++)
            {
                presetColorImageList[i].gameObject.SetActive(true);
                presetColorImageList[i].color = presetColorList[i];
            }

            // Unused swatch images are turned off; with 6 colours and 9 images, images 6 to 8 are
            // hidden.
            for (int i = presetColorList.Count; i < presetColorImageList.Count; i++)
            {
                presetColorImageList[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// index must be below presetColorList.Count. The pick previews at once and is saved when
        /// the view hides.
        /// </summary>
        public void OnPresetColorButton(int index)
        {
            lastSelectedColor = presetColorList[index];
            carPaintView.OnChangeColor(presetColorList[index]);
        }
    }
}
