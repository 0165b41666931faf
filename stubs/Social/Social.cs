// Stand-in for UnityEngine.Social and its local user (Game Center / game services): a sign-in service on this
// machine. Authenticate answers on a later frame; it signs in the fixed local test user when SocialHost.SignedIn
// (the device's game-service account) is true, the default, and fails otherwise.
using System;
using UnityEngine.Hosting;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        static readonly LocalUser s_LocalUser = new LocalUser();
        public static ILocalUser localUser { get { return s_LocalUser; } }
        internal static void SignOut() { s_LocalUser.m_Authenticated = false; }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
        string userName { get; }
        string id { get; }
    }

    sealed class LocalUser : ILocalUser
    {
        internal bool m_Authenticated;
        public bool authenticated { get { return m_Authenticated; } }
        public string userName { get { return m_Authenticated ? SocialHost.UserName : ""; } }
        public string id { get { return m_Authenticated ? SocialHost.UserId : "0"; } }

        public void Authenticate(Action<bool> callback)
        {
            SocialHost.AuthenticateCalls++;
            Later.Run(() =>
            {
                m_Authenticated = SocialHost.SignedIn;
                if (callback != null) callback(m_Authenticated);
            });
        }
    }
}

namespace UnityEngine.Hosting
{
    public static class SocialHost
    {
        public static bool SignedIn = true;
        public static string UserName = "LocalPlayer";
        public static string UserId = "local-player-1";
        public static int AuthenticateCalls;

        // Back to defaults and signed out (the next Authenticate asks again).
        public static void Reset()
        {
            SignedIn = true;
            UserName = "LocalPlayer";
            UserId = "local-player-1";
            AuthenticateCalls = 0;
            Social.SignOut();
        }
    }
}
