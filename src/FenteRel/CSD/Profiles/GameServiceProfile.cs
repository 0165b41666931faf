using System;

namespace FenteRel.CSD.Profiles
{
    /// <summary>
    /// The Android game service sign-in. It goes through Unity's Social local user like
    /// GameCenterProfile, under its own ProfileType.
    /// </summary>
    [Serializable]
    public class GameServiceProfile : GameCenterProfile
    {
        public override ProfileType ProfileType
        {
            get
            {
                return ProfileType.GameService;
            }
        }
    }
}
