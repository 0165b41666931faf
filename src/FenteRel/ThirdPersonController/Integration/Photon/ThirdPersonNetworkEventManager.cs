/*
 * Static events for item start and stop. The Raise methods invoke them only when at least one
 * handler is subscribed, so raising with none does nothing.
 */
namespace FenteRel.ThirdPersonController.Integration.Photon
{
    public class ThirdPersonNetworkEventManager
    {
        
        
        public delegate void OnStatUseItem();
        public static event OnStatUseItem onStartUseItem;
        public delegate void OnStopUseItem(int remainingItem);
        public static event OnStopUseItem onStopUseItem;


        public static void RaiseOnStatUseItem()
        {
            if (onStartUseItem != null)
            {
                onStartUseItem();
            }
        }
        
        public static void RaiseOnStopUseItem(int remainingItem)
        {
            if (onStopUseItem != null)
            {
                onStopUseItem(remainingItem);
            }
        }
       
    }
}
