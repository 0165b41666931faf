using System;

namespace FenteRel.CSD.Profiles
{
    /// <summary>
    /// Playing without a sign-in: connects at once under the name "Guest". Guest progress is never
    /// uploaded (ProfileManager skips Guest profiles).
    /// </summary>
    [Serializable]
    public class GuestProfile : Profile
    {
        public override ProfileType ProfileType
        {
            get
            {
                return ProfileType.Guest;
            }
        }

        public override void Connect(Action connectedAction, Action connectionFailedAction)
        {
            base.Connect(connectedAction, connectionFailedAction);
            isConnected = true;
            profileName = "Guest";
            profileID = string.Empty;
            onConnectedAction();
        }
    }
}
