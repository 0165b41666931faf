/*
 * A profile that signs in through Unity's Social API. Connect hands the callbacks to the base
 * class, then authenticates. If sign-in succeeds, or the user is already signed in, the profile is
 * marked connected and takes the local user's name and id before the connected callback runs. If
 * it fails, the failure callback runs.
 */
using UnityEngine;

namespace FenteRel.CSD.Profiles
{
    public class GameCenterProfile : Profile
    {
        public override ProfileType ProfileType
        {
            get
            {
                return ProfileType.GameCenter;
            }
        }

        public bool loginSuccessful;

        public override void Init()
        {
        }

        public override void Connect(System.Action connectedAction, System.Action connectionFailedAction)
        {
            base.Connect(connectedAction, connectionFailedAction);
            AuthenticateUser();
        }

        public void AuthenticateUser()
        {
            if (!Social.localUser.authenticated)
            {
                // Authentication reports back through this callback, so the connected or failed
                // action may run after Connect has returned.
                Social.localUser.Authenticate((bool success) =>
                {
                    if (success)
                    {
                        Debug.Log("Authenticate success");
                        OnPlayerConnected();
                    }
                    else
                    {
                        Debug.Log("Authenticate unsuccessful");
                        isConnected = false;
                        onConnectionFailedAction();
                    }
                });
            }
            else
            {
                Debug.Log("OnPlayerConnected****!");
                OnPlayerConnected();
            }
        }

        void OnPlayerConnected()
        {
            Debug.Log("OnPlayerConnected****!");
            isConnected = true;
            // Name and id are set before onConnectedAction runs, so the callback can read them.
            profileName = Social.localUser.userName;
            profileID = Social.localUser.id;
            onConnectedAction();
        }
    }
}
