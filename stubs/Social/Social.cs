// Stand-in for UnityEngine.Social and its local user (Game Center / game services): a sign-in service on this
// machine. Authenticate answers on a later frame and signs in the fixed local test user.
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
            Later.Run(() =>
            {
                m_Authenticated = true;
                if (callback != null) callback(m_Authenticated);
            });
        }
    }
}

namespace UnityEngine.Hosting
{
    public static class SocialHost
    {
        public static string UserName = "LocalPlayer";
        public static string UserId = "local-player-1";

        // Back to defaults and signed out (the next Authenticate asks again).
        public static void Reset()
        {
            UserName = "LocalPlayer";
            UserId = "local-player-1";
            Social.SignOut();
        }
    }
}
