/*
 * Stopwatch built on Time.time: StartTimer records the start and restarts from zero, Update
 * refreshes the elapsed time each frame while running, and StopTimer freezes it. Readings reflect
 * the last Update, not the moment of the call.
 */
using UnityEngine;

namespace FenteRel.Utility
{
    public class Timer : MonoBehaviour
    {

        private float currentTime;
        private float m_trackStartTime;
        private bool isTimerStarted;


        private void Update()
        {
            if (isTimerStarted)
                currentTime = Time.time - m_trackStartTime;
        }

        public void StartTimer()
        {
            m_trackStartTime = Time.time;
            isTimerStarted = true;
        }
        public void StopTimer()
        {
            isTimerStarted = false;
        }
        public float GetCurrentTime()
        {
            return currentTime;
        }
        public float GetCurrentTimeInSeconds()
        {
            // Whole seconds, floored and returned as a float: 75.9 gives 75.
            return Mathf.FloorToInt(currentTime);
        }
        public string GetCurrentTimeInStringFormate()
        {
            int totalSeconds = Mathf.FloorToInt(currentTime);
            int min = totalSeconds / 60;
            int secs = totalSeconds % 60;
            // For 75.4567 seconds: 75 total seconds give 1 minute 15 seconds, and round(75456.7) %
            // 1000 gives 457, formatted as "  1:15:457" with minutes padded to width 3.
            int miliSecs = Mathf.RoundToInt(currentTime * 1000) % 1000;
            return string.Format("{0,3}:{1,2:00}:{2,3:000}", min, secs, miliSecs);
        }

        public TimerTime GetCurrentTimeInTimeForamte()
        {
            int totalSeconds = Mathf.FloorToInt(currentTime);
            return new TimerTime()
            {
                minutes = totalSeconds / 60,
                seconds = totalSeconds % 60,
                miliSeconds = Mathf.RoundToInt(currentTime * 1000) % 1000,
            };
        }

    }

    public class TimerTime
    {
        public int minutes;
        public int seconds;
        public int miliSeconds;
    }

}
