/*
 * Rotates a knob around a hue wheel to follow the pointer, and reports the knob's rotation as a
 * hue fraction. Every pointer and drag event turns the knob toward the cursor. Drag moves raise a
 * static hue-changed event and pointer release raises a pointer-up event; both read the hue back
 * from the knob's z rotation. InitData sets the rotation directly from a stored hue.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace FenteRel.CSD.Utility
{
	public class HueColorPicker : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerDownHandler, IPointerUpHandler {

		private const double Rad2Deg = 180 / System.Math.PI;
		private const double Deg2Rad = System.Math.PI / 180;

		public delegate void OnHueValueChanged(float hue);
		public delegate void OnHueValuePointerUp(float hue);


		public static event OnHueValueChanged onHueValueChanged;
		public static event OnHueValuePointerUp onHueValuePointerUp;

		public RectTransform colorPaletteRect;
		public RectTransform colorPickerKnob;
		public Color defaultColor;

		private Texture2D colorPalette;

		private void RaiseOnHueValueChanged(float hue)
		{
			if (onHueValueChanged != null)
				onHueValueChanged(hue);
		}
		private void RaiseOnHueValuePointerUp(float hue)
		{
			if (onHueValuePointerUp != null)
				onHueValuePointerUp(hue);
		}

		void Awake() {
			colorPalette = colorPaletteRect.GetComponent<Image>().sprite.texture;
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			SetKnobRotation(eventData);
		}

		public void OnDrag(PointerEventData eventData)
		{
			SetKnobRotation(eventData);
			RaiseOnHueValueChanged(GetHueValue());
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			SetKnobRotation(eventData);
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			SetKnobRotation(eventData);
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			SetKnobRotation(eventData);
			RaiseOnHueValuePointerUp(GetHueValue());
		}

		private void SetKnobRotation(PointerEventData eventData)
		{
			Vector2 _localCursor = Vector2.zero; ;

			RectTransformUtility.ScreenPointToLocalPointInRectangle(colorPaletteRect, eventData.position, eventData.pressEventCamera, out _localCursor);
			// Measures the angle from the knob's anchored position to the cursor with y flipped,
			// so it runs clockwise; adding 90 makes a cursor straight above read 0 and one to the
			// right read 90.
			float _angle = (float)Angle(colorPickerKnob.anchoredPosition, _localCursor) + 90;

			// The z angle is negated because Unity's positive z rotation turns counterclockwise.
			colorPickerKnob.eulerAngles = new Vector3(0, 0, -_angle);
		}

		private float GetHueValue()
		{
			float _angle = colorPickerKnob.eulerAngles.z;
			// eulerAngles.z reads back in [0, 360), so the result lies in (0, 1]: z = 0 takes the
			// second branch and gives 1, and z = 90 gives 0.25.
			return _angle > 0 ? _angle / 360 : (360 + _angle) / 360;
		}

		private double Angle(Vector2 start, Vector2 end) { return System.Math.Atan2(start.y - end.y, end.x - start.x) * Rad2Deg; }

		public void InitData(float hueValue)
		{
			// Round-trips through GetHueValue: 0.25 sets z to 90, which reads back as 0.25.
			colorPickerKnob.eulerAngles = new Vector3(0, 0, hueValue * 360);
		}
	}
}
