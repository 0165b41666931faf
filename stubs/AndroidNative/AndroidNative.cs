// Stand-in for Android Native (Stan's Assets: SA.Common.Pattern.Singleton, AndroidNotificationManager,
// AndroidSocialGate), Simple Android Notifications' NotificationManager and the LocalNotification plugin: nothing is
// shown; requests are recorded in UnityEngine.Hosting.AndroidDevice.
using System;
using SA.Common.Pattern;
using UnityEngine;
using UnityEngine.Hosting;

namespace SA.Common.Pattern
{
    // One instance per type, made on first use on a GameObject of its own that survives scene loads.
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T s_Instance;
        public static T Instance
        {
            get
            {
                if (s_Instance == null) s_Instance = FindObjectOfType<T>();
                if (s_Instance == null)
                {
                    var go = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(go);
                    s_Instance = go.AddComponent<T>();
                }
                return s_Instance;
            }
        }
    }
}

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon { Bell }

    public static class NotificationManager
    {
        // Cancels what this plugin scheduled (nothing in this game).
        public static void CancelAll()
        {
            AndroidDevice.Notifications.RemoveAll(n => n.Source == "SimpleAndroidNotifications");
        }
    }
}

public class AndroidNotificationBuilder
{
    internal readonly int m_Id, m_Time;
    internal readonly string m_Title, m_Message;
    internal string m_Icon, m_Sound;

    // time: seconds from now.
    public AndroidNotificationBuilder(int id, string title, string message, int time)
    {
        m_Id = id; m_Title = title; m_Message = message; m_Time = time;
    }
    public void SetIconName(string name) { m_Icon = name; }
    public void SetSoundName(string name) { m_Sound = name; }
}

public class AndroidNotificationManager : Singleton<AndroidNotificationManager>
{
    const string Source = "AndroidNative";

    public void ScheduleLocalNotification(AndroidNotificationBuilder b)
    {
        var delay = TimeSpan.FromSeconds(b.m_Time);
        AndroidDevice.Schedule(new ScheduledNotification
        {
            Source = Source, Id = b.m_Id, Title = b.m_Title, Message = b.m_Message, Icon = b.m_Icon, Sound = b.m_Sound,
            Delay = delay, Due = DateTime.Now + delay,
        });
    }

    public void CancelLocalNotification(int id, bool clearFromPrefs = true) { AndroidDevice.Cancel(id, Source); }
}

public static class AndroidSocialGate
{
    // The system share sheet: recorded in AndroidDevice.Shares.
    public static void StartShareIntent(string caption, string message, Texture2D texture, string packageNamePattern = "")
    {
        // packageNamePattern is ignored here, whereas Android Native uses it to limit the share to
        // apps whose package names match it.
        AndroidDevice.Shares.Add(new SharedContent { Caption = caption, Message = message, Image = texture });
        Debug.Log("Share: " + caption + " | " + message);
    }
}

public static class LocalNotification
{
    public class Action { }

    /// <summary>
    /// The bgColor, sound, vibrate and lights arguments, the channel and the actions are ignored
    /// here, whereas the plugin applies them to the Android notification it posts.
    /// </summary>
    public static void SendNotification(int id, TimeSpan delay, string title, string message, Color32 bgColor, bool sound, bool vibrate,
        bool lights, string bigIcon, string soundName, string channel, params Action[] actions)
    {
        AndroidDevice.Schedule(new ScheduledNotification
        {
            Source = "LocalNotification", Id = id, Title = title, Message = message, Icon = bigIcon, Sound = soundName,
            Delay = delay, Due = DateTime.Now + delay,
        });
    }
}
