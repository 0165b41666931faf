/*
 * On each refresh-rate change, moves a marker from startPoint to endPoint along the curve over
 * duration seconds. The marker is shown only while it moves. A new change stops any move in
 * progress and restarts from the start, and both directions play the same motion.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FenteRel.CSD.UI
{
	public class RefreshRateEffect : IGameSettingEffect
	{
		public RectTransform point;
		public float duration;
		public AnimationCurve curve;
		public Transform startPoint;
		public Transform endPoint;


		RefreshRateSettings m_refreshRateSettings;
		Coroutine corotine;

		public override void InitSettingsEffect(IGameSettings gameSetting)
		{
			base.InitSettingsEffect(gameSetting);

			m_refreshRateSettings = (RefreshRateSettings)gameSetting;

			// The marker stays hidden until the first change.
			point.gameObject.SetActive(false);
		}

		public override void SetNextEffect()
		{
			if (corotine != null)
			{
				StopCoroutine(corotine);
			}

			corotine = StartCoroutine(MotionAnimation());
		}

		public override void SetPreviousEffect()
		{
			if (corotine != null)
			{
				StopCoroutine(corotine);
			}

			corotine = StartCoroutine(MotionAnimation());
		}

		IEnumerator MotionAnimation()
		{
			float i = 0.0f;
			float rate = (1.0f / duration);
			point.gameObject.SetActive(true);

			while (i < 1.0f)
			{
				i += Time.deltaTime * rate;

				point.position = Vector3.Lerp(startPoint.position, endPoint.position, curve.Evaluate(i));

				yield return 0;
			}

			point.gameObject.SetActive(false);
			// Clearing the handle lets the next change skip StopCoroutine.
			corotine = null;
		}
	}
}
