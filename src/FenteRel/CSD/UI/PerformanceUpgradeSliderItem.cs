using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FenteRel.CSD.UI
{
    /// <summary>
    /// One stat bar of the performance upgrade screen: the installed value, and on top of it the
    /// value an upgrade would give.
    /// </summary>
    public class PerformanceUpgradeSliderItem : MonoBehaviour
    {
        public Slider currentValueSlider;
        public Slider upgradeValueSlider;
        public TMP_Text currentValueText;
        public TMP_Text upgradeValueText;

        private float m_CurrentValue;

        /// <summary>
        /// The installed value. It is kept as given; the slider only shows it within its range.
        /// </summary>
        public float CurrentValue
        {
            get { return m_CurrentValue; }
            set
            {
                m_CurrentValue = value;
                currentValueSlider.value = value;
                currentValueText.text = value.ToString("0.##");
            }
        }

        /// <summary>
        /// Previews a change of the installed value: the upgrade bar shows CurrentValue plus change
        /// and the label the signed change (nothing for no change). Returns where the previewed
        /// value lies in the bar's range, from 0 to 1, or 1 minus that when inverted, for stats
        /// where less is better.
        /// </summary>
        public float SetUpgradSliderValue(float change, bool inverted)
        {
            float value = m_CurrentValue + change;
            upgradeValueSlider.minValue = currentValueSlider.minValue;
            upgradeValueSlider.maxValue = currentValueSlider.maxValue;
            upgradeValueSlider.value = value;
            upgradeValueText.text = change > 0 ? "+" + change.ToString("0.##") : (change < 0 ? change.ToString("0.##") : string.Empty);

            float mark = Mathf.InverseLerp(currentValueSlider.minValue, currentValueSlider.maxValue, value);
            return inverted ? 1f - mark : mark;
        }
    }
}
