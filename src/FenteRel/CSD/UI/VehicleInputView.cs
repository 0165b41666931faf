/*
 * View that holds tween references for the throttle and for the up and down gear shifters, with
 * public toggle entry points that take an on or off flag for each control.
 */
using FenteRel.ScriptableFramework;
using FenteRel.ScriptableFramework.Variables;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using com.FenteRel.DOTweenExtension;
using DG.Tweening;
using TMPro;
using Sirenix.OdinInspector;

namespace FenteRel.CSD.UI
{
	public class VehicleInputView : View
	{
		public UITweenOdin throttleTween;
		public UITweenOdin gearUpShifterTween;
		public UITweenOdin gearDownShifterTween;

		public void ToggleThrottle(bool stat)
		{

		}
		public void ToggleGearShifter(bool stat)
		{

		}
	}
}
