using System;

namespace FenteRel.CSD.Profiles
{
    /// <summary>
    /// A login profile that ProfileManager keeps per ProfileType: it connects to its service and
    /// holds the player's name and id there, the id of the cloud save record and the data version
    /// that the cloud copy holds.
    /// </summary>
    [Serializable]
    public abstract class Profile
    {
        public abstract ProfileType ProfileType { get; }

        /// <summary>
        /// Name of the form field under which the backend stores this profile's id.
        /// </summary>
        public string apiFieldID;

        public bool isConnected;
        public string profileName;
        public string profileID;
        public string dbProfileID;
        public float profileDataVerison;

        protected Action onConnectedAction;
        protected Action onConnectionFailedAction;

        public virtual void Init()
        {
        }

        /// <summary>
        /// Keeps the callbacks; a subclass calls one of them when its service answers.
        /// </summary>
        public virtual void Connect(Action connectedAction, Action connectionFailedAction)
        {
            onConnectedAction = connectedAction;
            onConnectionFailedAction = connectionFailedAction;
        }
    }
}
