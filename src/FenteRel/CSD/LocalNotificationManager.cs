/*
 * Schedules local reminder notifications through an Android notification plugin and exposes static
 * events for reward notifications. On Start it cancels and reschedules two reminders, at 48 and 72
 * hours. Each reminder gets a randomly picked localized message and sound.
 * SetDailyRewardNotification does the same for a single 24-hour reminder. Because each id is
 * cancelled before it is scheduled again, every call pushes the reminder forward instead of
 * stacking copies. The two Raise methods only forward to their events.
 */
using System;
using System.Collections.Generic;
using Assets.SimpleAndroidNotifications;
using I2.Loc;
using SA.Common.Pattern;
using FenteRel.Upgrades;
using UnityEngine;

namespace FenteRel.CSD
{
    public class LocalNotificationManager : Manager
    {
        public delegate void OnDailyRewardNotificationReceived(string identifire);

        public delegate void OnHourlyRewardNotificationReceived(string identifire);

        /// <summary>
        /// Used only by the iOS scheduling path.
        /// </summary>
        public Color32 notificationBGColor;
        public List<string> defaulNotificationMessages;
        /// <summary>
        /// Must not be empty: GetSoundName picks an index with Random.Range(0, Count), and there is
        /// no valid index when Count is 0.
        /// </summary>
        public List<string> notificationSoundName = new List<string>();
        /// <summary>
        /// Must not be empty, and every entry's text needs both the en and ar keys, since
        /// GetRandomNotificationMessages reads one of them.
        /// </summary>
        public List<UpgradeText> notificationMessages = new List<UpgradeText>();

        public static event OnDailyRewardNotificationReceived onDailyRewardNotificationReceived;

        public static event OnHourlyRewardNotificationReceived onHourlyRewardNotificationReceived;

        #region  Unity MonoBehaviour Functions

        void Start()
        {
            SetDefaulNotifications();
        }

        #endregion

        #region Private Functions

        public void RaiseOnDailyRewardNotificationReceived(string identifire)
        {
            if (LocalNotificationManager.onDailyRewardNotificationReceived != null)
            {
                LocalNotificationManager.onDailyRewardNotificationReceived(identifire);
            }
        }

        public void RaiseOnHourlyRewardNotificationReceived(string identifire)
        {
            if (LocalNotificationManager.onHourlyRewardNotificationReceived != null)
            {
                LocalNotificationManager.onHourlyRewardNotificationReceived(identifire);
            }
        }

        public string GetRandomNotificationMessages()
        {
            // The int overload of Random.Range excludes the upper bound, so with 3 messages the
            // index is 0, 1 or 2.
            UpgradeText msg = notificationMessages[UnityEngine.Random.Range(0, notificationMessages.Count)];

            // Only the exact language name English gets the en text. Every other language, not
            // just Arabic, gets ar.
            if (LocalizationManager.CurrentLanguage.Equals("English"))
            {
                return msg.text["en"];
            }
            return msg.text["ar"];
        }

        /// <summary>
        /// time is a delay in seconds, because callers pass TimeSpan.TotalSeconds cast to int; for
        /// example, 48 hours becomes 172800.
        /// </summary>
        private void SetAndroidNotification(int id, string title, string message, int time)
        {
            var notification = new AndroidNotificationBuilder(id, title, message, time);
            
            notification.SetIconName("androidicon");
            notification.SetSoundName(GetSoundName());
            
            AndroidNotificationManager.Instance.ScheduleLocalNotification(notification);
        }

        private void SetAndroidDefaultNotifications()
        {
            // Cancelling id 5 before scheduling it again leaves at most one pending notification
            // with that id; id 6 below is handled the same way.
            AndroidNotificationManager.Instance.CancelLocalNotification(5, true);
            SetAndroidNotification(5, "Climbing Sand Dune", GetRandomNotificationMessages(), (int) TimeSpan.FromHours(48).TotalSeconds);
            AndroidNotificationManager.Instance.CancelLocalNotification(6, true);
            SetAndroidNotification(6, "Climbing Sand Dune", GetRandomNotificationMessages(), (int) TimeSpan.FromHours(72).TotalSeconds);
        }

        /// <summary>
        /// The iOS counterpart takes the delay as a TimeSpan and also uses the background color.
        /// </summary>
        private void SetIOSDefaulNotifications()
        {
            LocalNotification.SendNotification(5, TimeSpan.FromHours(48), "Climbing Sand Dune", GetRandomNotificationMessages(), notificationBGColor, true, true, true, "app_icon", GetSoundName(), "default", new LocalNotification.Action[0]);

            LocalNotification.SendNotification(6, TimeSpan.FromHours(72), "Climbing Sand Dune", GetRandomNotificationMessages(), notificationBGColor, true, true, true, "app_icon", GetSoundName(), "default", new LocalNotification.Action[0]);
        }

        #endregion

        #region  Private Functions

        public void SetDefaulNotifications()
        {
            Debug.Log("Registering Default Notification");

            SetAndroidDefaultNotifications();
        }

        public void SetDailyRewardNotification()
        {
            Debug.Log("Registering Notifcartion For Daily Reward");
            //Schedule next at 24 hours
            AndroidNotificationManager.Instance.CancelLocalNotification(1, true);
            // Id 1 is separate from 5 and 6, so the daily reminder never replaces the default
            // ones. 24 hours is 86400 seconds.
            SetAndroidNotification(1, "Daily Reward", "Please claim your daily reward.", (int) TimeSpan.FromHours(24).TotalSeconds);
        }

        private string GetSoundName()
        {
            return notificationSoundName[UnityEngine.Random.Range(0, notificationSoundName.Count)];
        }

        #endregion

        #region Public Functions

        public void ClearAllNotification()
        {
            Debug.Log("Canceling All Notifications");
            // Uses the plugin's NotificationManager entry point rather than the per-id cancels of
            // AndroidNotificationManager used above.
            NotificationManager.CancelAll();
        }

        #endregion
    }
}
