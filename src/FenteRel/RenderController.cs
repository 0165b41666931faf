/*
 * Forwards Unity's visibility callbacks for this object's renderer to a tow car or camel
 * controller found on it or a parent, keeping that controller's isVisibleInCamera flag current.
 */
using UnityEngine;

namespace FenteRel
{
    public class RenderController : MonoBehaviour
    {
        public TowCarController towCarController;
        public CamelController camelController;

        /// <summary>
        /// Either lookup may return null, so the callbacks check each one before setting its flag.
        /// </summary>
        private void Awake()
        {
            towCarController = GetComponentInParent<TowCarController>();
            camelController = GetComponentInParent<CamelController>();
        }

        void OnBecameVisible()
        {
            if (towCarController)
            {
                towCarController.isVisibleInCamera = true;
            }

            if (camelController)
            {
                camelController.isVisibleInCamera = true;
            }
        }

        /// <summary>
        /// Clearing the flag is what lets TowCarController.DisableCar finish.
        /// </summary>
        void OnBecameInvisible()
        {
            if (towCarController)
            {
                towCarController.isVisibleInCamera = false;
            }

            if (camelController)
            {
                camelController.isVisibleInCamera = false;
            }
        }
    }
}
