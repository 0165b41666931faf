/*
 * Serializable configuration classes for UI tweens, laid out for the Odin inspector. UITweenerOdin
 * chooses position, rotation, scale or fade through tweenType and draws only the matching
 * sub-config. Each sub-config holds a target, shared timing and ease settings, and optional start
 * and complete UnityEvents. Targets are Vector3Odin values with per-axis enable flags, so disabled
 * axes keep the element's current value.
 */
using System;
using UnityEngine;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

namespace com.FenteRel.DOTweenExtension
{
	[Serializable]
	public class UITweenerOdin
	{
		[FoldoutGroup("Tween", "TweenName", 0)]
		public UITweenTypeOdin tweenType;

		[HideLabel]
		[ShowIf("IsPositionTween")]
		[FoldoutGroup("Tween", "TweenName", 0)]
		public UIPositionTweenerOdin positionTweener;

		[HideLabel]
		[ShowIf("IsRotationTween")]
		[FoldoutGroup("Tween")]
		public UIRotationTweenerOdin roatationTweener;

		[HideLabel]
		[ShowIf("IsScaleTween")]
		[FoldoutGroup("Tween")]
		public UIScaleTweenerOdin scaleTweener;

		[HideLabel]
		[ShowIf("IsFadeTween")]
		[FoldoutGroup("Tween")]
		public UIFadeTweenerOdin fadeTweener;

		/// <summary>
		/// These properties are looked up by name in ShowIf. Only the matching sub-tweener is
		/// drawn, but all four stay serialized.
		/// </summary>
		private bool IsPositionTween
		{
			get
			{
				return tweenType == UITweenTypeOdin.Position;
			}
		}
		private bool IsRotationTween
		{
			get
			{
				return tweenType == UITweenTypeOdin.Rotation;
			}
		}
		private bool IsScaleTween
		{
			get
			{
				return tweenType == UITweenTypeOdin.Scale;
			}
		}
		private bool IsFadeTween
		{
			get
			{
				return tweenType == UITweenTypeOdin.Fade;
			}
		}
		/// <summary>
		/// Supplies a readable label per tween type; any value not matched falls back to "Tween".
		/// </summary>
		private string TweenName
		{
			get
			{
				switch (tweenType)
				{
					case UITweenTypeOdin.Position:
						return "Position Tween"; 
					case UITweenTypeOdin.Rotation:
						return "Rotation Tween";
					case UITweenTypeOdin.Scale:
						return "Scale Tween";
					case UITweenTypeOdin.Fade: 
						return "Fade Tween";
				}

				return "Tween"; 
			}
		}
	}

	[Serializable]
	public class UITweenerGroupOdin
	{
		public UITweenOdin uiTween;
		public float executionDelay = 0.0f;
	}

	[Serializable]
	public class UIPositionTweenerOdin
	{
		[TabGroup("Main")]
		public Vector3Odin toPosition;

		[HideLabel, TabGroup("Settings")]
		public UITweenerSettingsOdin settings;

		/// <summary>
		/// Internal and without SerializeField, so Unity does not serialize it, and these classes
		/// never assign it. The Get Current button reads it, so it must be set by code in the same
		/// assembly first, or the call throws a null reference.
		/// </summary>
		internal RectTransform m_RectTransform;

		[TabGroup("Events")]
		public bool startEvent;
		[ShowIf("startEvent"), TabGroup("Events")]
		public UnityEvent onStartEvent;

		[TabGroup("Events")]
		public bool completeEvent;
		[ShowIf("completeEvent"), TabGroup("Events")]
		public UnityEvent onCompleteEvent;


		[TabGroup("Main"), Button("Get Current Position"), GUIColor(1,1,0)]
		public void GetCurrentPosition()
		{
			// Copies all three components whatever the enable flags are; the flags only matter
			// when ToVector3 reads the value back.
			toPosition.Set(m_RectTransform.anchoredPosition3D);
		}
	}

	[Serializable]
	public class UIRotationTweenerOdin
	{
		[TabGroup("Main")]
		public Vector3Odin toRotation;

		[HideLabel, TabGroup("Settings")]
		public UITweenerSettingsOdin settings;

		internal RectTransform m_RectTransform;

		[TabGroup("Events")]
		public bool startEvent;
		[ShowIf("startEvent"), TabGroup("Events")]
		public UnityEvent onStartEvent;

		[TabGroup("Events")]
		public bool completeEvent;
		[ShowIf("completeEvent"), TabGroup("Events")]
		public UnityEvent onCompleteEvent;

		[TabGroup("Main"), Button("Get Current Rotation"), GUIColor(1,1,0)]
		public void GetCurrentRotation()
		{
			// Unity reports local Euler angles in the 0–360 range, so a rotation set to -30 is
			// stored as 330.
			toRotation.Set(m_RectTransform.localEulerAngles);
		}
	}

	[Serializable]
	public class UIScaleTweenerOdin
	{
		[TabGroup("Main")]
		public Vector3Odin toScale;

		[HideLabel, TabGroup("Settings")]
		public UITweenerSettingsOdin settings;

		internal RectTransform m_RectTransform;

		[TabGroup("Events")]
		public bool startEvent;
		[ShowIf("startEvent"), TabGroup("Events")]
		public UnityEvent onStartEvent;

		[TabGroup("Events")]
		public bool completeEvent;
		[ShowIf("completeEvent"), TabGroup("Events")]
		public UnityEvent onCompleteEvent;

		[TabGroup("Main"), Button("Get Current Scale"), GUIColor(1,1,0)]
		public void GetCurrentScale()
		{
			toScale.Set(m_RectTransform.localScale);
		}
	}

	[Serializable]
	public class UIFadeTweenerOdin
	{
		[TabGroup("Main")]
		public float toValue;

		[HideLabel, TabGroup("Settings")]
		public UITweenerSettingsOdin settings;

		[TabGroup("Events")]
		public bool startEvent;
		[ShowIf("startEvent"), TabGroup("Events")]
		public UnityEvent onStartEvent;

		[TabGroup("Events")]
		public bool completeEvent;
		[ShowIf("completeEvent"), TabGroup("Events")]
		public UnityEvent onCompleteEvent;
	}

	[Serializable]
	public class UITweenerSettingsOdin
	{
		public float delay = 0f;
		public float priority = 0f;
		public UITweenEaseTypeOdin easeType;
		public float duration = 1f;

		/// <summary>
		/// Standard shows the enum ease and any other ease type shows the curve; ItemHoverTween
		/// applies the ease the same way.
		/// </summary>
		[ShowIf("IsStandardEase")]
		public Ease ease = Ease.Linear;

		[HideIf("IsStandardEase")]
		public AnimationCurve easeCurve;

		private bool IsStandardEase
		{
			get
			{
				return easeType == UITweenEaseTypeOdin.Standard;
			}
		}
	}

	[Serializable]
	public class Vector3Odin
	{
		public float x;
		public bool enableX = true;

		public float y;
		public bool enableY = true;

		public float z;
		public bool enableZ = true;

		/// <summary>
		/// Public, so it is serialized: Init resets the flags to true only once, and later
		/// inspector edits to them persist.
		/// </summary>
		public bool m_Init;

		public Vector3Odin()
		{
			enableX = enableY = enableZ = true;
		}

		public void Init()
		{
			if(!m_Init)
			{
				enableX = enableY = enableZ = true;
				m_Init = true;
			}
		}

		public void Set(Vector3 current)
		{
			x = current.x;
			y = current.y;
			z = current.z;
		}

		/// <summary>
		/// Example: stored (5, 7, 9), flags (true, false, true), current (1, 2, 3) gives (5, 2, 9);
		/// with ignoreEnable it gives (5, 7, 9).
		/// </summary>
		public Vector3 ToVector3(Vector3 current, bool ignoreEnable = false)
		{
			if(!ignoreEnable)
				return new Vector3(enableX? x:current.x, enableY? y:current.y, enableZ? z:current.z);
			return new Vector3(x, y, z);
		}
	}
}
