/*
 * HSV color picker panel: hue comes from a HueColorPicker through static events, and saturation
 * and brightness come from two sliders. Every change rebuilds the RGB color, remembers it and
 * previews it on the car through CarPaintView. The remembered color is committed only when the
 * panel hides. Show seeds all three values from the car's stored body color.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using FenteRel.CSD.Utility;
using DG.Tweening;

namespace FenteRel.CSD.UI
{
    public class ColorSettingsView : View
    {
        public HueColorPicker hueColorPicker;
        public Slider saturationSlider;
        public Slider brightnessSlider;
        public TMP_Text saturationSliderText;
        public TMP_Text brightnessSliderText;
        public Image saturationSliderBGImage;
        public Image brightnessSliderBGImage;
        public Image colorPickerPreviewImage;

        private CarPaintView carPaintView;
        private float hueValue;
        private float saturationValue;
        private float brightnessValue;
        /// <summary>
        /// Latest picked color; it starts as the stored body color, so a Hide without changes saves
        /// that same color.
        /// </summary>
        private Color lastSelectedColor;
        public override void Show(bool isOptionalTween = false)
        {
            base.Show(isOptionalTween);

            lastSelectedColor = View.GarageCarManager.carConfigController.carConfigData.bodyColor;
            // Looked up before SetSlidersData because assigning Slider.value raises the slider's
            // onValueChanged, whose listeners can lead to SetColorAccordingToHSV, which uses
            // carPaintView.
            carPaintView = GarageUIManager.GetView<CarPaintView>();

            SetSlidersData();

            // The events are static, so each Show subscribes and the matching Hide unsubscribes;
            // without the removal a hidden panel would keep receiving hue changes.
            HueColorPicker.onHueValueChanged += HueColorPicker_OnHueValueChanged;
            HueColorPicker.onHueValuePointerUp += HueColorPicker_OnHueValuePointerUp;
        }

        public override void Hide(bool isOptionalTween = false)
        {
            base.Hide(isOptionalTween);
            // Null when Show has not run since the last Hide; clearing it afterwards keeps a
            // second Hide from saving again.
            if(carPaintView)
            {
                carPaintView.SaveCarColorConfig(lastSelectedColor);
                carPaintView = null;
            }

            HueColorPicker.onHueValueChanged -= HueColorPicker_OnHueValueChanged;
            HueColorPicker.onHueValuePointerUp -= HueColorPicker_OnHueValuePointerUp;
        }

        private void HueColorPicker_OnHueValueChanged(float hue)
        {
            hueValue = hue;

            // Slider backgrounds and the preview show the pure hue at full saturation and
            // brightness, while the car gets the slider values; e.g. hue 0, saturation 0.5,
            // brightness 1 gives a red preview and car color (1, 0.5, 0.5).
            Color color = Color.HSVToRGB(hueValue, 1, 1);

            saturationSliderBGImage.color = color;
            brightnessSliderBGImage.color = color;
            colorPickerPreviewImage.color = color;

            Color newColor = Color.HSVToRGB(hueValue,saturationValue,brightnessValue);
            lastSelectedColor = newColor;
            carPaintView.OnChangeColor(newColor);
        }

        private void HueColorPicker_OnHueValuePointerUp(float hue)
        {
            hueValue = hue;
            Color color = Color.HSVToRGB(hueValue, 1, 1);

            saturationSliderBGImage.color = color;
            brightnessSliderBGImage.color = color;
            colorPickerPreviewImage.color = color;

            Color newColor = Color.HSVToRGB(hueValue,saturationValue,brightnessValue);
            lastSelectedColor = newColor;

            carPaintView.OnChangeColor(newColor);
        }

        private void SetSlidersData()
        {
            // Seeds all three HSV fields from the stored body color; slider labels show percent,
            // e.g. 0.456 becomes "46".
            Color.RGBToHSV(View.GarageCarManager.carConfigController.carConfigData.bodyColor, out hueValue, out saturationValue, out brightnessValue);
            hueColorPicker.InitData(hueValue);
            Color color = Color.HSVToRGB(hueValue, 1, 1);
            saturationSliderBGImage.color = color;
            brightnessSliderBGImage.color = color;
            colorPickerPreviewImage.color = color;

            saturationSlider.value = saturationValue;
            saturationSliderText.text = (saturationValue * 100).ToString("F0");

            brightnessSlider.value = brightnessValue;
            brightnessSliderText.text = (brightnessValue * 100).ToString("F0");
        }

        private void SetColorAccordingToHSV()
        {
            Color newColor = Color.HSVToRGB(hueValue,saturationValue,brightnessValue);
            lastSelectedColor = newColor;
            carPaintView.OnChangeColor(newColor);
        }

        public void OnSaturationSliderValueChanged(float sliderValue)
        {
            saturationValue = sliderValue;
            saturationSliderText.text = (sliderValue * 100).ToString("F0");
            SetColorAccordingToHSV();
        }

        public void OnBrightnessSliderValueChanged(float sliderValue)
        {
            brightnessValue = sliderValue;
            brightnessSliderText.text = (sliderValue * 100).ToString("F0");
            SetColorAccordingToHSV();
        }
    }
}
