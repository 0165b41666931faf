/*
 * Plays a hover tween on a UI element: pointer enter either scales it up (TwoD) or moves it along
 * local z (ThreeD), and pointer exit tweens it back. Start records the rest value that
 * PlayTweenOut returns to, so it has to run before any pointer event arrives. A pointer down sets
 * m_Down, which lets a press suppress one exit tween when playTweenAfterClick is false.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using com.FenteRel.DOTweenExtension;

public class ItemHoverTween : MonoBehaviour , IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
{
	public enum HoverType
	{
		TwoD,
		ThreeD
	}

	[TabGroup("Main")]
	public HoverType hoverType;

	[HideLabel, TabGroup("Settings")]
	public UITweenerSettingsOdin settings;

	[TabGroup("Main")]
	public float hoverOffset = -10f;

	[TabGroup("Main"), Tooltip("Helps to prevent colliding with other tweens that goning to play after click/touch")]
	public bool playTweenAfterClick = true;

	private RectTransform m_RectTransform;
	private Vector3 m_RestValue;
	private bool m_Down;

	void Start()
	{
		m_RectTransform = GetComponent<RectTransform>();

		if(hoverType == HoverType.TwoD)
			m_RestValue = m_RectTransform.localScale;
		else
		{
			m_RestValue = m_RectTransform.anchoredPosition3D;
			// In ThreeD, PlayTweenIn changes only z, so zeroing it here makes the out tween settle
			// at depth 0 even if the element started with some depth.
			m_RestValue.z = 0f;
		}
	}

	public void PlayTweenIn()
	{
		Tweener tween;

		if(hoverType == HoverType.TwoD)
			tween = m_RectTransform.DOScale(Vector3.one * Mathf.Abs(hoverOffset), settings.duration).SetDelay(settings.delay);
		else
			tween = m_RectTransform.DOAnchorPos3D(new Vector3(m_RestValue.x, m_RestValue.y, hoverOffset), settings.duration).SetDelay(settings.delay);

		// The ease comes from the enum when Standard and from the curve otherwise; the same choice
		// is repeated in PlayTweenOut.
		if(settings.easeType == UITweenEaseTypeOdin.Standard)
			tween.SetEase(settings.ease);
		else
			tween.SetEase(settings.easeCurve);
	}

	public void PlayTweenOut()
	{
		Tweener tween;

		if(hoverType == HoverType.TwoD)
			tween = m_RectTransform.DOScale(m_RestValue, settings.duration).SetDelay(settings.delay);
		else
			tween = m_RectTransform.DOAnchorPos3D(m_RestValue, settings.duration).SetDelay(settings.delay);

		if(settings.easeType == UITweenEaseTypeOdin.Standard)
			tween.SetEase(settings.ease);
		else
			tween.SetEase(settings.easeCurve);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		PlayTweenIn();
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		// With playTweenAfterClick false and a press recorded, the exit skips the out tween once
		// and clears m_Down, so the element stays in its hovered state.
		if(playTweenAfterClick || !m_Down)
			PlayTweenOut();
		else
			m_Down = false;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		m_Down = true;
	}
}
