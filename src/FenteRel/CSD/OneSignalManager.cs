/*
 * Starts the OneSignal push service on Start with the serialized app id and logs subscription,
 * permission and email state changes. Initialization runs through the builder chain, which ends in
 * EndInit. After that, the in-focus display mode and the three observers are set, and the current
 * subscription state is read once for logging. The received and opened handlers have empty bodies,
 * so incoming notifications cause nothing in the game from this class.
 */
using UnityEngine;

namespace FenteRel.CSD
{
    public class OneSignalManager : MonoBehaviour
    {
        #region Public Properties

        /// <summary>
        /// Read only once, in Start, so changing it afterwards has no effect.
        /// </summary>
        public string OneSignal_AppId = "YOUR_ONESIGNAL_APP_ID";

        #endregion

        #region Unity Monobehaviour function

        private void Start()
        {
            OneSignal.StartInit(OneSignal_AppId)
                .HandleNotificationReceived(HandleNotificationReceived)
                .HandleNotificationOpened(HandleNotificationOpened)
                .EndInit();

            // Shows incoming pushes as system notifications even while the app is in the
            // foreground.
            OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;

            OneSignal.permissionObserver += OneSignal_permissionObserver;
            OneSignal.subscriptionObserver += OneSignal_subscriptionObserver;
            OneSignal.emailSubscriptionObserver += OneSignal_emailSubscriptionObserver;

            // This is a one-time snapshot taken right after initialization; later changes arrive
            // only through subscriptionObserver.
            var pushState = OneSignal.GetPermissionSubscriptionState();
            Debug.Log("pushState.subscriptionStatus.subscribed : " + pushState.subscriptionStatus.subscribed);
            Debug.Log("pushState.subscriptionStatus.userId : " + pushState.subscriptionStatus.userId);
        }

        #endregion

        private void HandleNotificationReceived(OSNotification notification)
        {
        }

        private void HandleNotificationOpened(OSNotificationOpenedResult result)
        {
        }

        /// <summary>
        /// Runs on each subscription change and logs the new user id and the subscribed flag.
        /// </summary>
        private void OneSignal_subscriptionObserver(OSSubscriptionStateChanges stateChanges)
        {
            Debug.Log("SUBSCRIPTION stateChanges: " + stateChanges);
            Debug.Log("SUBSCRIPTION stateChanges.to.userId: " + stateChanges.to.userId);
            Debug.Log("SUBSCRIPTION stateChanges.to.subscribed: " + stateChanges.to.subscribed);
        }

        private void OneSignal_permissionObserver(OSPermissionStateChanges stateChanges)
        {
            Debug.Log("PERMISSION stateChanges.from.status: " + stateChanges.from.status);
            Debug.Log("PERMISSION stateChanges.to.status: " + stateChanges.to.status);
        }

        private void OneSignal_emailSubscriptionObserver(OSEmailSubscriptionStateChanges stateChanges)
        {
            Debug.Log("EMAIL stateChanges.from.status: " + stateChanges.from.emailUserId + ", " + stateChanges.from.emailAddress);
            Debug.Log("EMAIL stateChanges.to.status: " + stateChanges.to.emailUserId + ", " + stateChanges.to.emailAddress);
        }
    }
}
