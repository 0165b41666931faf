/*
 * Lets the user pick a color from a palette image by dragging or tapping a knob that snaps to a
 * grid of cells. Start reads the palette sprite's texture and sizes the knob to exactly one cell.
 * Every pointer or drag event repositions the knob. Drag moves and pointer release then sample the
 * texture under the knob's centre and raise static events carrying that color.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace FenteRel.CSD.Utility
{
	public class ColorPalette : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerDownHandler, IPointerUpHandler {

		public delegate void OnColorChanged(Color newColor);
		public delegate void OnColorPalettePointerUp(Color newColor);

		public static event OnColorChanged onColorChanged;
		public static event OnColorPalettePointerUp onColorPalettePointerUp;

		public RectTransform colorPaletteRect;
		public Vector2 colorPaletteGrid;
		public RectTransform colorPickerKnob;
		public Color defaultColor;

		private Texture2D colorPalette;



		private void RaiseOnColorChanged(Color newColor)
		{
			if (onColorChanged != null)
				onColorChanged(newColor);
		}

		private void RaiseOnColorPalettePointerUp(Color newColor)
		{
			if (onColorPalettePointerUp != null)
				onColorPalettePointerUp(newColor);
		}

		void Start()
		{
			colorPalette = colorPaletteRect.GetComponent<Image>().sprite.texture;
			// Sizes the knob to one grid cell; for example, a 400x200 palette with a 10x5 grid
			// gives a 40x40 knob.
			colorPickerKnob.sizeDelta = new Vector2(colorPaletteRect.rect.width / colorPaletteGrid.x, colorPaletteRect.rect.height / colorPaletteGrid.y);
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			SetKnobPosition(eventData);
		}

		public void OnDrag(PointerEventData eventData)
		{
			SetKnobPosition(eventData);
			// Drag moves report the color continuously, as the knob moves.
			RaiseOnColorChanged(GetColorAtPosition(colorPickerKnob.anchoredPosition));
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			SetKnobPosition(eventData);
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			SetKnobPosition(eventData);
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			SetKnobPosition(eventData);
			// Release sends the final color through the separate pointer-up event, so listeners
			// can handle it apart from the continuous drag updates.
			RaiseOnColorPalettePointerUp(GetColorAtPosition(colorPickerKnob.anchoredPosition));
		}

		private void SetKnobPosition(PointerEventData eventData)
		{
			Vector2 _localCursor = Vector2.zero;
			// The palette rect's lower-left corner in its own local space; with a centred pivot it
			// is negative, e.g. (-200,-100) for a 400x200 rect.
			Vector3 _colorPaletteRectLocalPosition = new Vector2(colorPaletteRect.rect.x, colorPaletteRect.rect.y);
			float _horizontalLimit = colorPaletteRect.rect.width - colorPickerKnob.sizeDelta.x;
			float _verticalLimit = colorPaletteRect.rect.height - colorPickerKnob.sizeDelta.y;

			RectTransformUtility.ScreenPointToLocalPointInRectangle(colorPaletteRect, eventData.position, eventData.pressEventCamera, out _localCursor);

			// Keeps the knob's whole cell inside the palette, from the palette's own lower-left
			// corner (the cursor is in the palette's space, not its parent's).
			_localCursor.x = Mathf.Clamp(_localCursor.x, _colorPaletteRectLocalPosition.x, _colorPaletteRectLocalPosition.x + _horizontalLimit);
			_localCursor.y = Mathf.Clamp(_localCursor.y, _colorPaletteRectLocalPosition.y, _colorPaletteRectLocalPosition.y + _verticalLimit);

			// Snaps to the centre of the cell holding the cursor: with 40-wide cells, x = 95 gives
			// 40 * 2 + 20 = 100.
			float _x = colorPickerKnob.sizeDelta.x * (int)(_localCursor.x / colorPickerKnob.sizeDelta.x) + colorPickerKnob.sizeDelta.x / 2;
			float _y = colorPickerKnob.sizeDelta.y * (int)(_localCursor.y / colorPickerKnob.sizeDelta.y) + colorPickerKnob.sizeDelta.y / 2;

			colorPickerKnob.anchoredPosition = new Vector2(_x, _y);
		}

		private Color GetColorAtPosition(Vector2 point)
		{
			// Scales the knob position from rect units to texture pixels: a 256-pixel-wide texture
			// on a 400-wide rect maps x = 100 to pixel 64.
			int _x = (int)((colorPalette.width * point.x) / colorPaletteRect.rect.width);
			int _y = (int)((colorPalette.height * point.y) / colorPaletteRect.rect.height);

			return colorPalette.GetPixel(_x, _y);
		}
	}
}
