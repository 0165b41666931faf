/*
 * Vertical variant of the looping scroll rect: it measures items by height and, as the viewport
 * moves, asks the base class to add or remove cells at either end.
 */
using UnityEngine.Events;

namespace UnityEngine.UI
{
	[AddComponentMenu("UI/Loop Vertical Scroll Rect", 51)]
	[DisallowMultipleComponent]
	public class LoopVerticalScrollRect : LoopScrollRect
	{
		protected override float GetSize(RectTransform item)
		{
			// Spacing plus the grid cell height, or the item's preferred height without a grid.
			float size = contentSpacing;
			if (m_GridLayout != null)
			{
				size += m_GridLayout.cellSize.y;
			}
			else
			{
				size += LayoutUtility.GetPreferredHeight(item);
			}
			return size;
		}

		protected override float GetDimension(Vector2 vector)
		{
			return vector.y;
		}

		protected override Vector2 GetVector(float value)
		{
			return new Vector2(0, value);
		}

		protected override void Awake()
		{
			base.Awake();

			directionSign = -1;

			GridLayoutGroup layout = content.GetComponent<GridLayoutGroup>();
			// Only fixed-column grids are supported; other constraints just log an error.
			if (layout != null && layout.constraint != GridLayoutGroup.Constraint.FixedColumnCount)
			{
				Debug.LogError("[LoopHorizontalScrollRect] unsupported GridLayoutGroup constraint");
			}
		}

		protected override bool UpdateItems(Bounds viewBounds, Bounds contentBounds)
		{
			bool changed = false;
			// The 1 unit margin adds a cell just before the bottom edge would show through.
			if (viewBounds.min.y < contentBounds.min.y + 1)
			{
				// add cell at end
				float size = NewItemAtEnd();
				// Raising threshold to 1.1 × the new cell's size (a 50 threshold becomes 110 for a
				// 100 cell) stops the next pass from deleting the cell just added.
				if (size > 0)
				{
					// adjust threshold for smoothness
					if (threshold < size) threshold = size * 1.1f;
					changed = true;
				}
			}
			else if (viewBounds.min.y > contentBounds.min.y + threshold)
			{
				// remove cell from end
				float size = DeleteItemAtEnd();
				if (size > 0)
				{
					changed = true;
				}
			}

			if (viewBounds.max.y > contentBounds.max.y - 1)
			{
				// add cell at start
				float size = NewItemAtStart();
				if (size > 0)
				{
					// adjust threshold for smoothness
					if (threshold < size) threshold = size * 1.1f;
					changed = true;
				}
			}
			else if (viewBounds.max.y < contentBounds.max.y - threshold)
			{
				float size = DeleteItemAtStart();
				if (size > 0)
				{
					changed = true;
				}
			}

			// True tells the caller that the content changed.
			return changed;
		}
	}
}
