/*
 * Mirrors item use across Photon. On the owning client, the OnItemUse and OnItemStopUse events
 * become TryUseItem and TryStopItem RPCs sent to all other clients. On those clients the RPCs
 * drive the local ItemHandler, using the primary item tracked from OnInventoryPrimaryItemChange.
 * The stop message also carries the owner's loaded and unloaded counts so remote ammo matches the
 * owner's.
 */
using Opsive.ThirdPersonController;
using Opsive.ThirdPersonController.Integration.FinalIK;
using UnityEngine;

namespace FenteRel.ThirdPersonController.Integration.Photon
{
    public class NetworkItemHandler : MonoBehaviour
    {
        private ItemHandler m_itemHandler;
        private Inventory m_inventory;
        private InventoryHandler m_inventoryHandler;
        private PhotonView m_view;
        private Item item;
        /// <summary>
        /// Set on the first use and cleared on stop, so repeated OnItemUse events during one use
        /// send a single TryUseItem.
        /// </summary>
        private bool m_inUse = false;
        /// <summary>
        /// Updated from the primary item change event. Both RPC handlers do nothing while it is
        /// null.
        /// </summary>
        private Item m_currentItem;
        private ItemType m_currentItemType;
        private SharedProperty<Item> m_CurrentPrimaryItem;
        private SharedProperty<Item> m_CurrentSecondaryItem;
        private SharedProperty<Item> m_CurrentDualWieldItem;
        private SharedProperty<int> m_PrimaryLoadedCount;
        private SharedProperty<int> m_DualWieldLoadedCount;
        private SharedProperty<int> m_PrimaryUnloadedCount;
        private SharedProperty<int> m_DualWieldUnloadedCount;
        private SharedProperty<int> m_SecondaryItemCount;
        private void Start()
        {
            m_view = GetComponent<PhotonView>();
            m_itemHandler = GetComponent<ItemHandler>();
            m_inventory = GetComponent<Inventory>();
            m_inventoryHandler = GetComponent<InventoryHandler>();

            if(!m_view.isMine && m_CurrentPrimaryItem == null)
            {
                SharedManager.InitializeSharedFields(gameObject, this);
            }

            SharedManager.InitializeSharedFields(gameObject, this);

          
            
        }

        
        /// <summary>
        /// OnEnable runs before Start, so events can arrive while m_view is still null. The
        /// handlers check for that case.
        /// </summary>
        private void OnEnable()
        {
            RegisterEvents();
        }

        private void OnDisable()
        {
            UnregisterEvents();
        }

        private void RegisterEvents()
        {
            EventHandler.RegisterEvent<Item>(gameObject, "OnInventoryPrimaryItemChange", OnPrimaryItemChange);
            EventHandler.RegisterEvent(gameObject, "OnItemUse", OnItemUse);
            EventHandler.RegisterEvent(gameObject, "OnItemStopUse", OnItemStopUse);
        }
        
        private void UnregisterEvents()
        {
            EventHandler.UnregisterEvent<Item>(gameObject, "OnInventoryPrimaryItemChange", OnPrimaryItemChange);
            EventHandler.UnregisterEvent(gameObject, "OnItemUse", OnItemUse);
            EventHandler.UnregisterEvent(gameObject, "OnItemStopUse", OnItemStopUse);
        }

        private void OnPrimaryItemChange(Item item)
        {
            m_currentItem = item;
        }

        private void OnItemUse()
        {
            if (m_view != null && m_view.isMine == true && !m_inUse)
            {
                m_inUse = true;
                m_view.RPC("TryUseItem", PhotonTargets.Others, 1);
            }
            
        }

        private void OnItemStopUse()
        {
            if (m_view != null && m_view.isMine == true )
            {
                m_inUse = false;
                // Reads shared counts that are bound in Start. Loaded and unloaded values are sent
                // in that order, and TryStopItem takes them in the same order.
                m_view.RPC("TryStopItem", PhotonTargets.Others,m_PrimaryLoadedCount.Get(), m_PrimaryUnloadedCount.Get());
            }
            
        }

        [PunRPC]
        public void TryUseItem(int use)
        {
            // Passes the runtime type of the current item's ItemType as the item to use.
            if (m_currentItem != null)
                m_itemHandler.TryUseItem(m_currentItem.ItemType.GetType());
        }
        [PunRPC]
        public void TryStopItem(int loadedCount,int unloadedCount)
        {
            if (m_currentItem != null)
            {
                m_itemHandler.TryStopUse(true);
                // The stop is applied first, and only then are the counts overwritten with the
                // owner's values.
                m_inventory.SetItemCount(m_currentItem.ItemType, loadedCount,unloadedCount);
            }

        }
    }
}
