/*
 * Drives a speedometer display from the car held in gameplayCar. When that variable gets a car,
 * the gauge binds to the car's VPVehicleSpecification and listens for gear changes; one second
 * later it sets the limiter band, the shift mark and the gear text. Update then pushes the RPM
 * fraction and the speed on every frame once the spec reports isInit. An editor-time generator
 * builds the RPM tick marks in groups of one thousand, keyed by preset, and SetPreset shows only
 * the groups up to the chosen preset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FenteRel.ScriptableFramework;
using FenteRel.ScriptableFramework.Variables;
using FenteRel.VPExtensions;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using TMPro;
using DG.Tweening;
using FenteRel;
using Newtonsoft.Json;
using UnityEngine.Events;

namespace FenteRel.CSD.UI
{
	public class SpeedoMeterSuqare : SerializedMonoBehaviour
	{
		[FoldoutGroup("SpeedoMeter Configurations")]
		public RectTransform scalePrefab;
		[FoldoutGroup("SpeedoMeter Configurations")]
		public RectTransform forgroundLayOut;
		[FoldoutGroup("SpeedoMeter Configurations")]
		public Color activeRPMColor;
		[FoldoutGroup("SpeedoMeter Configurations")]
		public Color rpmBGColor;
		[FoldoutGroup("SpeedoMeter Configurations")]
		public Color limiterRPMColor;

		[FoldoutGroup("SpeedoMeter Informations")]
		public Image rpmSlider;
		[FoldoutGroup("SpeedoMeter Informations")]
		public Image rpmLimiterSlider;
		[FoldoutGroup("SpeedoMeter Informations")]
		public RectTransform rpmSliderKnob;
		[FoldoutGroup("SpeedoMeter Informations")]
		public Image turboSlider;
		[FoldoutGroup("SpeedoMeter Informations")]
		public Image nitroSlider;
		[FoldoutGroup("SpeedoMeter Informations")]
		public TMP_Text gearText;
		[FoldoutGroup("SpeedoMeter Informations")]
		public TMP_Text speedText;

		public GameObjectVariableRuntime gameplayCar;

		/// <summary>
		/// Each key's integer value is a thousand-RPM boundary (1000, 2000, and so on) as built by
		/// GenerateScallerPreset; its list holds that thousand's ticks.
		/// </summary>
		[FoldoutGroup("RPM Scaller List")]
		public Dictionary<RPMPresets, List<RPMMeterContainer>> scallerList;

		[FoldoutGroup("SpeedoMeter Configurations")]
		public RPMPresets preset = RPMPresets.RPM4;

		/// <summary>
		/// Number of small ticks in each thousand, before that thousand's taller threshold tick.
		/// </summary>
		[FoldoutGroup("SpeedoMeter Configurations")]
		public int innerSteps = 5;
		/// <summary>
		/// Stays null until a car is assigned; Update and OnDisable check it, but SetShiftMark does
		/// not.
		/// </summary>
		VPVehicleSpecification m_VehicleSpecification;
		void Start()
		{
		}
		void OnEnable()
		{
			gameplayCar.OnValueChange.AddListener(OnCarValueChage);
		}
		void OnDisable()
		{
			gameplayCar.OnValueChange.RemoveListener(OnCarValueChage);
			if (m_VehicleSpecification != null)
			{
				m_VehicleSpecification.onGearChange -= VehicleSpecification_onGearChange;
			}
		}

		void Update()
		{
			if (m_VehicleSpecification != null)
			{
				if (m_VehicleSpecification.isInit)
				{
					// For example, 3500 RPM of a 7000 maximum gives 0.5.
					var normalizedValue = m_VehicleSpecification.RPM / m_VehicleSpecification.MaxRPM;
					SetRpm(normalizedValue);
					// The "000" format pads to three digits, and the absolute value makes reverse
					// read as positive; 7.3 km/h shows "007".
					speedText.text = Mathf.Abs(m_VehicleSpecification.SpeedKPH).ToString("000");
				}
			}
		}

		public void SetPreset(int rpm)
		{
			SetPreset(GetPreset(rpm));
		}

		public void SetPreset(RPMPresets preset)
		{
			int presetValue = (int)preset;
			this.preset = preset;

			// Each group is shown only when its key is at or below the preset; under a preset
			// valued 4000, the 3000 group shows and the 5000 group hides.
			foreach (var scaleList in scallerList)
			{
				int scaleKey = (int)scaleList.Key;

				for (int i = 0; i < scaleList.Value.Count; i++)
				{
					scaleList.Value[i].SetActive(false);
					scaleList.Value[i].SetActive(scaleKey <= presetValue);
				}
			}
		}

		public void SetRPMLimiter(int limiterRPM, int maxRPM)
		{
			// Fills the part above the limiter; a limiter at 6000 with a maximum of 8000 fills
			// 0.25.
			rpmLimiterSlider.fillAmount = (1f - (float)limiterRPM / (float)maxRPM);
		}

		public void SetNitro(float normalizedValue)
		{
			nitroSlider.fillAmount = normalizedValue;
		}

		public void SetTurbo(float normalizedValue)
		{
			turboSlider.fillAmount = normalizedValue;
		}

		public void SetRpm(float normalizedValue)
		{
			rpmSlider.fillAmount = normalizedValue;
			// The knob travels 340 units right at full RPM, so 0.5 puts it at 170.
			rpmSliderKnob.anchoredPosition = Vector2.right * normalizedValue * 340;
		}

		public void SetGear(int gear)
		{
			gearText.text = gear.ToString();
		}

		public void SetSpeed(int speed)
		{
			speedText.text = speed.ToString();
		}

		public void SetVehicleSpecification(VPVehicleSpecification vehicleSpec)
		{
			m_VehicleSpecification = vehicleSpec;
		}

		public void SetShiftMark(int gear)
		{
			// Ranges are indexed by gear, so each range list needs an entry for every gear below
			// TotalGears.
			if (gear < m_VehicleSpecification.TotalGears)
			{
				float gearMarkValue = 0f;
				float gearMarkPos = 0f;

				if (m_VehicleSpecification.perfectShiftRange.Count > 0)
				{
					// The mark value is the maximum RPM minus the width of the shift window, and
					// its position is the window's top as a fraction of the maximum; a maximum of
					// 8000 and a window of 5000 to 6000 give 7000 and 0.75.
					gearMarkValue = m_VehicleSpecification.MaxRPM - (m_VehicleSpecification.perfectShiftRange[gear].MaxValue - m_VehicleSpecification.perfectShiftRange[gear].MinValue);
					gearMarkPos = m_VehicleSpecification.perfectShiftRange[gear].MaxValue / m_VehicleSpecification.MaxRPM;
				}
				// When both lists have entries, the good-shift range is applied last and replaces
				// the perfect-shift result.
				if (m_VehicleSpecification.goodShiftRange.Count > 0)
				{
					gearMarkValue = m_VehicleSpecification.MaxRPM - (m_VehicleSpecification.goodShiftRange[gear].MaxValue - m_VehicleSpecification.goodShiftRange[gear].MinValue);
					gearMarkPos = m_VehicleSpecification.goodShiftRange[gear].MaxValue / m_VehicleSpecification.MaxRPM;
				}
			}

		}

		#region EDITOR GENERATION
		/// <summary>
		/// Rebuilds all tick marks for the current preset, replacing the existing children and
		/// scallerList.
		/// </summary>
		public void GenerateFromEditor()
		{
			GenerateScallerPreset(preset);
		}

		private void ClearData()
		{
			// Runs backwards, so removing a child does not shift the indices still to be visited.
			for (int i = forgroundLayOut.transform.childCount - 1; i >= 0; i--)
			{
				DestroyImmediate(forgroundLayOut.transform.GetChild(i).gameObject);
			}

		}

		/// <summary>
		/// Returns the first key, in enumeration order, whose span from the previous key up to
		/// itself contains rpm; with keys 1000 to 4000, 2500 gives the 3000 key and exactly 2000
		/// gives the 2000 key. Values past the last key give RPM8.
		/// </summary>
		RPMPresets GetPreset(int rpm)
		{
			int prev = 0;
			foreach (var data in scallerList)
			{
				if (rpm >= prev && rpm <= (int)data.Key)
				{
					return data.Key;
				}

				prev = (int)data.Key;
			}
			return RPMPresets.RPM8;
		}

		void GenerateScallerPreset(RPMPresets preset)
		{
			ClearData();

			scallerList = new Dictionary<RPMPresets, List<RPMMeterContainer>>();

			// One group per thousand; a preset valued 4000 gives four groups.
			int setCount = (int)preset / 1000;

			// A leading threshold tick for zero RPM; it belongs to no group, so SetPreset never
			// hides it. The total count is 1 + groups × (innerSteps + 1), for example 25 with four
			// groups and 5 inner steps.
			InstantiateOneScale(true);

			for (int j = 1; j <= setCount; j++)
			{
				List<RPMMeterContainer> scallerNode = new List<RPMMeterContainer>();
				for (int i = 0; i < innerSteps; i++)
				{
					scallerNode.Add(InstantiateOneScale(false, j));
				}

				scallerNode.Add(InstantiateOneScale(true, j));

				var rpmType = (RPMPresets)(j * 1000);
				scallerList.Add(rpmType, scallerNode);
			}
		}
		private RPMMeterContainer InstantiateOneScale(bool isThreshhold = false, int index = 0)
		{
			var instanceObj = Instantiate(scalePrefab.gameObject, forgroundLayOut.transform);
			instanceObj.transform.localScale = Vector3.one;
			instanceObj.name = !isThreshhold ? (index + "ScaleNode") : (index + "ThreshHold");
			instanceObj.SetActive(true);

			if (isThreshhold)
			{
				var sizeDelta = instanceObj.GetComponent<RectTransform>().sizeDelta;
				// Threshold ticks are made 10 units taller than the prefab.
				sizeDelta.y = sizeDelta.y + 10;
				instanceObj.GetComponent<RectTransform>().sizeDelta = sizeDelta;
			}

			return new RPMMeterContainer()
			{
				rpmImage = instanceObj.GetComponent<Image>()
			};
		}

		void OnCarValueChage()
		{
			// A cleared variable leaves the current binding in place.
			if (gameplayCar.Value)
			{
				// The previous car's handler goes first, so only the current car drives the gauge,
				// once; OnDisable removes the current spec's handler.
				if (m_VehicleSpecification != null)
				{
					m_VehicleSpecification.onGearChange -= VehicleSpecification_onGearChange;
				}
				m_VehicleSpecification = gameplayCar.Value.GetComponent<VPVehicleSpecification>();
				m_VehicleSpecification.onGearChange += VehicleSpecification_onGearChange;
				// The limiter, shift mark and gear text are filled in later by Init, not here.
				StartCoroutine(Init());
			}
		}

		private void VehicleSpecification_onGearChange(int gear)
		{
			gearText.text = m_VehicleSpecification.GearString;
			// The && binds tighter than ||: the mark updates for any forward gear, or for gear 0
			// at 0.5 km/h or less; other gears only update the text.
			if (gear == 0 && m_VehicleSpecification.SpeedKPH <= 0.5f || (gear > 0))
			{
				SetShiftMark(gear);
			}
		}

		IEnumerator Init()
		{
			// The spec's limiter, maximum RPM and gear are read only after a one-second wait.
			yield return new WaitForSeconds(1f);
			SetRPMLimiter(m_VehicleSpecification.LimiterRPM, (int)m_VehicleSpecification.MaxRPM);
			SetShiftMark(0);
			VehicleSpecification_onGearChange(m_VehicleSpecification.Gear);
		}
		#endregion

	}

	/// <summary>
	/// Wraps one tick image so its GameObject can be shown or hidden. isRPMLimit changes only
	/// through SetRpmLimit.
	/// </summary>
	[Serializable]
	public struct RPMMeterContainer
	{
		public Image rpmImage;
		public bool isRPMLimit;

		public void SetActive(bool active)
		{
			rpmImage.gameObject.SetActive(active);
		}

		public void SetRpmLimit(bool isRPMLimit)
		{
			this.isRPMLimit = isRPMLimit;
		}
	}
}
