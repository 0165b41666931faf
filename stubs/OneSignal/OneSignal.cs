// Stand-in for the OneSignal push SDK: no server. EndInit records the app id; on a later frame the device grants
// permission and subscribes with a local user id, and the observers hear of it.
using System;
using UnityEngine.Hosting;

public enum OSNotificationPermission { NotDetermined, Denied, Authorized }

public class OSNotification { }
public class OSNotificationOpenedResult { }

public class OSPermissionState { public OSNotificationPermission status; }
public class OSSubscriptionState { public bool subscribed; public string userId; }
public class OSEmailSubscriptionState { public string emailUserId, emailAddress; }
public class OSPermissionStateChanges { public OSPermissionState from, to; }
public class OSSubscriptionStateChanges { public OSSubscriptionState from, to; }
public class OSEmailSubscriptionStateChanges { public OSEmailSubscriptionState from, to; }
public class OSPermissionSubscriptionState { public OSSubscriptionState subscriptionStatus; }

public static class OneSignal
{
    public enum OSInFocusDisplayOption { None, Notification }
    public delegate void NotificationReceived(OSNotification notification);
    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public class Builder
    {
        internal NotificationReceived m_Received;
        internal NotificationOpened m_Opened;
        public Builder HandleNotificationReceived(NotificationReceived handler) { m_Received = handler; return this; }
        public Builder HandleNotificationOpened(NotificationOpened handler) { m_Opened = handler; return this; }
        /// <summary>
        /// The received and opened handlers are kept but never called, since no notification ever
        /// arrives here; the OneSignal SDK calls them when a notification is received or opened.
        /// </summary>
        public void EndInit() { Init(this); }
    }

    internal static Builder s_Init;
    internal static OSPermissionState s_Permission = new OSPermissionState();
    internal static OSSubscriptionState s_Subscription = new OSSubscriptionState();

    public static OSInFocusDisplayOption inFocusDisplayType { get; set; }
    public static event Action<OSPermissionStateChanges> permissionObserver;
    public static event Action<OSSubscriptionStateChanges> subscriptionObserver;
    public static event Action<OSEmailSubscriptionStateChanges> emailSubscriptionObserver;

    /// <summary>
    /// The appId argument is not kept here, whereas the OneSignal SDK registers the device with
    /// that app.
    /// </summary>
    public static Builder StartInit(string appId) { return new Builder(); }

    public static OSPermissionSubscriptionState GetPermissionSubscriptionState()
    {
        return new OSPermissionSubscriptionState { subscriptionStatus = new OSSubscriptionState { subscribed = s_Subscription.subscribed, userId = s_Subscription.userId } };
    }

    static void Init(Builder b)
    {
        s_Init = b;
        if (s_Subscription.subscribed) return;
        Later.Run(() =>
        {
            var p = new OSPermissionStateChanges { from = s_Permission, to = new OSPermissionState { status = OSNotificationPermission.Authorized } };
            var s = new OSSubscriptionStateChanges { from = s_Subscription, to = new OSSubscriptionState { subscribed = true, userId = "local-onesignal-user" } };
            s_Permission = p.to;
            s_Subscription = s.to;
            var ph = permissionObserver; if (ph != null) ph(p);
            var sh = subscriptionObserver; if (sh != null) sh(s);
        });
    }
}

namespace UnityEngine.Hosting
{
    public static class OneSignalHost
    {
        public static void Reset()
        {
            OneSignal.s_Init = null;
            OneSignal.s_Permission = new OSPermissionState();
            OneSignal.s_Subscription = new OSSubscriptionState();
        }
    }
}
