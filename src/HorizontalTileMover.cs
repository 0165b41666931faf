/*
 * Scrolls a UI tile by movement per second; once its world x falls left of targetTransform, it
 * jumps to just right of parallelMover, so two tiles alternate endlessly.
 */
using UnityEngine;
using UnityEngine.UI;
public class HorizontalTileMover : MonoBehaviour
{
    public RectTransform targetTransform;
    public HorizontalTileMover parallelMover;
    public Vector2 movement;
    internal RectTransform m_Rect;

    private void Start()
    {
        m_Rect = GetComponent<RectTransform>();
    }

    private void Update()
    {
        m_Rect.anchoredPosition += Time.deltaTime * movement;

        if (m_Rect.position.x < targetTransform.position.x)
        {
            SwitchPosition();
        }
    }

    void SwitchPosition()
    {
        // For an 800 wide partner the tile lands 799 to its right, overlapping it by one unit.
        float offset = parallelMover.m_Rect.sizeDelta.x - 1;
        m_Rect.anchoredPosition = parallelMover.m_Rect.anchoredPosition + Vector2.right * offset;
    }
}
