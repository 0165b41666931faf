/*
 * Listens on its own object for primary item changes and item use events. The handlers are empty
 * except OnItemUse, which reads the current primary item as a ShootableWeapon into a local
 * variable.
 */
using UnityEngine;
using Opsive.ThirdPersonController;


namespace NewNamespaceHere {
    public class EventTest : MonoBehaviour {

        private SharedMethod<bool, string> m_ItemName;
        private SharedProperty<Item> m_CurrentPrimaryItem;
        private SharedProperty<Item> m_CurrentSecondaryItem;
        private SharedProperty<Item> m_CurrentDualWieldItem;

        void Start() {
            // Shared fields are initialized only when m_ItemName has not been set yet.
            if (m_ItemName == null) {
                SharedManager.InitializeSharedFields(this.gameObject, this);
            }
            EventHandler.RegisterEvent<Item>(gameObject, "OnInventoryPrimaryItemChange", OnPrimaryItemChange);
            EventHandler.RegisterEvent(gameObject, "OnItemUse", OnItemUse);
            EventHandler.RegisterEvent(gameObject, "OnItemStopUse", OnItemStopUse);
        }

        private void OnItemStopUse() {
        }

        private void OnItemUse() {
            // The as cast yields null when the primary item is not a ShootableWeapon.
            ShootableWeapon currentWeapon = (m_CurrentPrimaryItem.Get() as ShootableWeapon);
        }

        void Update() {

        }

        private void OnPrimaryItemChange(Item item) {
        }
    }
}
