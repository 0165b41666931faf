// Host side of the Android device stand-ins (notifications, sharing, the Java bridge): what the game asked the device
// to do, and the little of the device it may look at (installed apps, the external storage folder).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Hosting
{
    public sealed class ScheduledNotification
    {
        public string Source;          // the plugin that scheduled it
        public int Id;
        public string Title, Message, Icon, Sound;
        public DateTime Due;           // device clock time it would show
        public TimeSpan Delay;
    }

    public sealed class SharedContent
    {
        public string Caption, Message;
        public Texture2D Image;
    }

    public static class AndroidDevice
    {
        // Pending notifications (a new one with the same id and source replaces the old, as on Android).
        public static readonly List<ScheduledNotification> Notifications = new List<ScheduledNotification>();
        public static readonly List<int> CancelledIds = new List<int>();
        public static readonly List<SharedContent> Shares = new List<SharedContent>();
        // Package names the Java bridge lists as installed (none by default: links open in the browser).
        public static readonly List<string> InstalledPackages = new List<string>();

        internal static void Schedule(ScheduledNotification n)
        {
            Notifications.RemoveAll(o => o.Id == n.Id && o.Source == n.Source);
            Notifications.Add(n);
            Debug.Log("Notification scheduled (" + n.Source + " #" + n.Id + ") for " + n.Due + ": " + n.Title);
        }

        internal static void Cancel(int id, string source)
        {
            CancelledIds.Add(id);
            Notifications.RemoveAll(o => o.Id == id && o.Source == source);
        }

        internal static string ExternalStorage()
        {
            var dir = Path.Combine(Application.persistentDataPath, "sdcard");
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static void Reset()
        {
            Notifications.Clear();
            CancelledIds.Clear();
            Shares.Clear();
            InstalledPackages.Clear();
        }
    }
}
