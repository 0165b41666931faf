using TMPro;
using UnityEngine;

namespace FenteRel.CSD.UI
{
    /// <summary>
    /// Result screen of a test drive: the split times and speeds that TestDriveModeGameManager
    /// recorded during the run.
    /// </summary>
    public class TestDriveModeStatsView : View
    {
        public TMP_Text completeTimeText;
        public TMP_Text quarterTimeText;
        public TMP_Text quarterSpeedText;
        public TMP_Text halfTimeText;
        public TMP_Text halfSpeedText;
        public TMP_Text to100TimeText;
        public TMP_Text highSpeedTimeText;

        /// <summary>
        /// The results are read on every Show, so the screen always shows the last run.
        /// </summary>
        public override void Show(bool isOptionalTween = false)
        {
            TestDriveModeGameManager gameManager = Manager.GetManager<TestDriveModeGameManager>();
            completeTimeText.text = TimeText(gameManager.currentCompleteTime);
            quarterTimeText.text = TimeText(gameManager.currentQuaterTime);
            quarterSpeedText.text = SpeedText(gameManager.currentQuaterSpeed);
            halfTimeText.text = TimeText(gameManager.currentHalfTime);
            halfSpeedText.text = SpeedText(gameManager.currentHalfSpeed);
            to100TimeText.text = TimeText(gameManager.currentTo100Time);
            highSpeedTimeText.text = TimeText(gameManager.currentHighSpeedTime);
            base.Show(isOptionalTween);
        }

        public void OnBack()
        {
            Manager.GetManager<SceneManager>().LoadGarageScene();
        }

        /// <summary>
        /// Zero means the point was not reached, shown as a dash; 12.3456 shows as "12.346s".
        /// </summary>
        private static string TimeText(float seconds)
        {
            return seconds > 0 ? seconds.ToString("00.000") + "s" : "-";
        }

        private static string SpeedText(float kph)
        {
            return kph > 0 ? Mathf.RoundToInt(kph) + " KM/H" : "-";
        }
    }
}
