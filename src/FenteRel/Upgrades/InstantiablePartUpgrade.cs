/*
 * Spawns a part prefab from Resources under a given parent for each car, keyed by the car's
 * instance ID, and then either snaps it into place or animates it in and out with DOTween.
 * DoUpgrade reads its settings from a string-keyed dictionary, stores the spawned object for that
 * car and, when placement is not forced, starts a tween whose completion callbacks chain: start
 * point to middle point, middle point to final position, then an optional impulse on the parent's
 * root Rigidbody. DoDegrade reverses this: it destroys the part at once when forced, or tweens it
 * back to the middle point, out past the mirrored start point, and then destroys it. The animated
 * object, the positions and the force settings are single fields shared by all cars, so the
 * callbacks act on whichever object was animated last.
 */
using System.Collections.Generic;
using DG.Tweening;
using FenteRel.CSD.Utility;
using UnityEngine;
using VehiclePhysics;

namespace FenteRel.Upgrades
{
    [CreateAssetMenu(menuName = "Upgrades/Vehicle Part Upgrade/Instantiable Part Upgrade")]
    public class InstantiablePartUpgrade : VehiclePartUpgrade
    {
        [System.NonSerialized]
        internal CarInfoDatabase carInfoDatabase;
        /// <summary>
        /// The object the tween callbacks act on; they read this field when they fire, not the
        /// object their tween was started on.
        /// </summary>
        private GameObject animatedInstantiatedObject;
        /// <summary>
        /// Spawned part per car instance ID; created on first use in DoUpgrade.
        /// </summary>
        private Dictionary<int, GameObject> m_InstantiatedObject;
        private Transform m_Parent;
        /// <summary>
        /// Middle and start points are local positions in the parent's space, kept from the last
        /// call whose data held them and reused by DoDegrade.
        /// </summary>
        private Vector3 middlePosition;
        private Vector3 startPosition;
        private Vector3 originalPosition;
        private bool applyForceToBody;
        /// <summary>
        /// World-space push direction, worked out in OnReachAtMiddleIn and used for the impulse in
        /// OnCompleteMiddleIn.
        /// </summary>
        private Vector3 m_ForceDirection;

        public override int ItemCount
        {
            get { return 0; }
        }

        public override object Items
        {
            get { return null; }
        }

        public override void Initialize()
        {
        }

        public override void DoUpgrade(int index, object upgradable, int instanceID)
        {
            // Runs when the car has no entry in m_Supported or its entry is true; only an explicit
            // false skips the upgrade.
            if (!m_Supported.ContainsKey(instanceID) || m_Supported[instanceID])
            {
                // Cleared until the part settles; forced placement sets it right away, while the
                // animated path sets it in OnCompleteMiddleIn.
                isPlaced = false;
                // Every key below is optional; Position and Rotation fall back to zero and
                // identity on each call, but Parent, StartPosition, MiddlePosition and ApplyForce
                // keep whatever an earlier call set when their key is missing.
                originalPosition = Vector3.zero;
                Quaternion rotation = Quaternion.identity;

                Dictionary<string, object> data = (Dictionary<string, object>) upgradable;
                AnimationCurve inCurve = AnimationCurve.Linear(0, 0, 1, 1);
                string prefix = string.Empty;
                bool forcePlace = false;

                if (data.ContainsKey("Prefix"))
                {
                    prefix = (string) data["Prefix"];
                }

                if (data.ContainsKey("Parent"))
                {
                    m_Parent = (Transform) data["Parent"];
                }

                if (data.ContainsKey("Position"))
                {
                    originalPosition = (Vector3) data["Position"];
                }

                if (data.ContainsKey("Rotation"))
                {
                    rotation = (Quaternion) data["Rotation"];
                }

                if (data.ContainsKey("StartPosition"))
                {
                    startPosition = (Vector3) data["StartPosition"];
                }

                if (data.ContainsKey("MiddlePosition"))
                {
                    middlePosition = (Vector3) data["MiddlePosition"];
                }
                
                if (data.ContainsKey("ForcePlace"))
                {
                    forcePlace = (bool)data["ForcePlace"];
                }
                
                if (data.ContainsKey("ApplyForce"))
                {
                    applyForceToBody = (bool)data["ApplyForce"];
                }

                // The prefab path is the prefix, a slash and this asset's name, so with no Prefix
                // key the path begins with a slash.
                GameObject instantiatedObject = Instantiate(
                    Resources.Load<GameObject>(prefix + "/" + name), startPosition,
                    rotation, m_Parent);

                if (m_InstantiatedObject == null)
                {
                    m_InstantiatedObject = new Dictionary<int, GameObject>();
                }

                // A second upgrade for the same car replaces the stored reference with the new
                // object.
                if (m_InstantiatedObject.ContainsKey(instanceID))
                {
                    m_InstantiatedObject[instanceID] = instantiatedObject;
                }
                else
                {
                    m_InstantiatedObject.Add(instanceID, instantiatedObject);
                }

                // Forced placement snaps the part to the parent's origin with no rotation,
                // ignoring Position, Rotation and StartPosition.
                if (forcePlace)
                {
                    instantiatedObject.transform.localPosition = Vector3.zero;
                    instantiatedObject.transform.localRotation = Quaternion.identity;
                    isPlaced = true;
                }
                else
                {
                    animatedInstantiatedObject = instantiatedObject;
                    instantiatedObject.transform.localPosition = startPosition;
                    instantiatedObject.transform.localRotation = Quaternion.identity;
                    // First leg: to the middle point in 0.4 s after a 0.2 s delay;
                    // OnReachAtMiddleIn starts the next leg.
                    instantiatedObject.transform
                                      .DOLocalMove(middlePosition, 0.4f, false).SetEase(Ease.OutExpo)
                                      .OnComplete(OnReachAtMiddleIn).SetDelay(0.2f);
                }
            }
        }

        /// <summary>
        /// A car without an earlier DoUpgrade has no entry, so the lookups by instanceID below
        /// throw KeyNotFoundException.
        /// </summary>
        public override void DoDegrade(int index, object upgradable, int instanceID)
        {
            if (m_InstantiatedObject != null)
            {
                Dictionary<string, object> data = (Dictionary<string, object>) upgradable;
                bool forcePlace = false;
                if (data.ContainsKey("ForcePlace"))
                {
                    forcePlace = (bool)data["ForcePlace"];
                }
                
                if (forcePlace)
                {
                    Destroy(m_InstantiatedObject[instanceID]);
                }
                else
                {
                    animatedInstantiatedObject = m_InstantiatedObject[instanceID];
                    // Goes back to the middle point in 0.15 s; OnReachAtMiddleOut then sends it
                    // out and destroys it.
                    animatedInstantiatedObject.transform
                                              .DOLocalMove(middlePosition, 0.15f, false).SetEase(Ease.OutExpo)
                                              .OnComplete(OnReachAtMiddleOut);
                }
            }
        }

        /// <summary>
        /// Convert.ChangeType returns a non-IConvertible value only when T is exactly its type, so
        /// T must be Dictionary&lt;string, object&gt; or the cast throws InvalidCastException.
        /// </summary>
        public override T GetUpgradeDetails<T>()
        {
            Dictionary<string, object> itemData = new Dictionary<string, object>()
            {
                {"Name", partName},
                {"Currency", currency}
            };

            return (T) System.Convert.ChangeType(itemData, typeof(T));
        }
        
        private void DestroyObject()
        {
            Destroy(animatedInstantiatedObject);
        }

        /// <summary>
        /// Second leg: to the final position in 0.15 s. The push direction is taken now, while the
        /// part is still at the middle point, e.g. middle (0,1,0) and original (0,0,0) give local
        /// (0,-1,0), which is then turned by the part's own rotation into world space.
        /// </summary>
        private void OnReachAtMiddleIn()
        {
            animatedInstantiatedObject.transform
                                      .DOLocalMove(originalPosition, 0.15f, false).SetEase(Ease.OutFlash)
                                      .OnComplete(OnCompleteMiddleIn);

            if (applyForceToBody)
            {
                m_ForceDirection =  animatedInstantiatedObject.transform.TransformDirection((originalPosition - animatedInstantiatedObject.transform.localPosition).normalized);
            }
        }

        private void OnReachAtMiddleOut()
        {
            // Exits past the start point mirrored in x, e.g. a start x of 2 exits at -2; the start
            // point itself is kept for the next upgrade or degrade.
            Vector3 exitPosition = startPosition;
            exitPosition.x = -exitPosition.x;
            // Leaves in 0.25 s, then DestroyObject removes whatever animatedInstantiatedObject
            // points to at that moment.
            animatedInstantiatedObject.transform
                                      .DOLocalMove(exitPosition, 0.25f, false).SetEase(Ease.InFlash)
                                      .OnComplete(DestroyObject);
        }

        /// <summary>
        /// Runs once the part reaches its final position.
        /// </summary>
        private void OnCompleteMiddleIn()
        {
            isPlaced = true;
            if (applyForceToBody)
            {
                // The impulse goes to the Rigidbody on the parent's root, scaled by mass plus 50,
                // e.g. a 1200 kg body gets 1250 along the unit direction, applied at the world
                // position of the part's first child.
                Rigidbody rb = m_Parent.root.GetComponent<Rigidbody>();
                if (rb)
                {
                    rb.AddForceAtPosition(m_ForceDirection * (rb.mass + 50), animatedInstantiatedObject.transform.GetChild(0).position, ForceMode.Impulse);
                }
            }
        }
    }
}
