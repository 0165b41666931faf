// Stand-in for Opsive Third Person Controller's character parts: controller with abilities, animator monitor, items, inventory, camera, input.
using System;
using System.Collections.Generic;
using Opsive.ThirdPersonController.Abilities;
using UnityEngine;

namespace Opsive.ThirdPersonController
{
    /// <summary>Holds the character's capsule and runs its abilities: an ability starts when its input button
    /// goes down and CanStartAbility agrees, and is moved each frame while active.</summary>
    public class RigidbodyCharacterController : MonoBehaviour
    {
        public bool ForceRootMotion { get; set; }
        public CapsuleCollider CapsuleCollider { get { return GetComponent<CapsuleCollider>(); } }

        public bool Grounded
        {
            get
            {
                RaycastHit hit;
                return Physics.Raycast(transform.position + Vector3.up * 0.1f, Vector3.down, out hit, 0.3f, ~0) && hit.transform != transform;
            }
        }

        public void StopMovement()
        {
            var body = GetComponent<Rigidbody>();
            if (body != null) body.velocity = Vector3.zero;
        }

        void Update()
        {
            var input = GetComponent<Input.PlayerInput>();
            foreach (var ability in gameObject.GetComponents<Ability>())
            {
                if (ability == null || !ability.enabled) continue;
                if (ability.active) ability.Move();
                else if (input != null && !string.IsNullOrEmpty(ability.InputName) && input.GetButtonDown(ability.InputName) && ability.CanStartAbility())
                    ability.StartAbility();
            }
        }
    }

    /// <summary>Passes state changes and input values to the character's Animator.</summary>
    public class AnimatorMonitor : MonoBehaviour
    {
        protected Animator m_Animator;
        public int BaseLayerIndex { get { return 0; } }
        public int AdditiveLayerIndex { get { return 1; } }
        public float HorizontalInputValue { get; private set; }
        public float ForwardInputValue { get; private set; }

        protected void Start() { if (m_Animator == null) m_Animator = GetComponent<Animator>(); }

        public void SetHorizontalInputValue(float value) { HorizontalInputValue = value; }
        public void SetForwardInputValue(float value) { ForwardInputValue = value; }

        public virtual void CrossFade(int stateHash, float normalizedDuration, int layer, float normalizedTime, float speedMultiplier)
        {
            if (m_Animator == null) return;
            m_Animator.CrossFade(stateHash, normalizedDuration, layer, normalizedTime);
            if (layer == BaseLayerIndex) m_Animator.speed = speedMultiplier;
        }
    }

    public class ControllerHandler : MonoBehaviour { }

    public class ItemType : ScriptableObject { }

    public class Item : MonoBehaviour
    {
        public ItemType ItemType;
        public virtual void Awake() { }
    }

    public class ShootableWeapon : Item
    {
        public enum FireMode { SemiAuto, FullAuto, Burst }
        protected FireMode m_FireMode;

        internal void Use() { Fire(); }
        /// <summary>
        /// Fire does nothing here, so using a weapon spends no ammunition and hits nothing;
        /// Opsive's ShootableWeapon fires a projectile or hitscan and lowers its loaded count.
        /// </summary>
        protected virtual void Fire() { }
        protected virtual Vector3 FireDirection() { return transform.forward; }
    }

    /// <summary>Uses the equipped item each frame while the fire button is held, and stops when it is released: using
    /// raises the character's OnItemUse (then the weapon fires), stopping raises OnItemStopUse.</summary>
    public class ItemHandler : MonoBehaviour
    {
        const string UseInputName = "Fire1";
        bool m_UsedByInput;

        void Update()
        {
            var input = GetComponent<Input.PlayerInput>();
            if (input != null && input.GetButton(UseInputName)) { m_UsedByInput = true; TryUseItem(typeof(Item)); }
            else if (m_UsedByInput) { m_UsedByInput = false; TryStopUse(false); }
        }

        /// <summary>
        /// The itemType argument is ignored and the primary item is always used, whereas Opsive's
        /// ItemHandler picks the primary or secondary item by it.
        /// </summary>
        public bool TryUseItem(Type itemType)
        {
            var inventory = GetComponent<Inventory>();
            var item = inventory != null ? inventory.CurrentPrimaryItem : null;
            if (item == null) return false;
            EventHandler.ExecuteEvent(gameObject, "OnItemUse");
            var weapon = item as ShootableWeapon;
            if (weapon != null) weapon.Use();
            return true;
        }

        public void TryStopUse(bool force) { EventHandler.ExecuteEvent(gameObject, "OnItemStopUse"); }
    }

    /// <summary>Loaded and unloaded counts per item type. The character's first item is equipped as its primary item
    /// at the start (OnInventoryPrimaryItemChange).</summary>
    public class Inventory : MonoBehaviour
    {
        readonly Dictionary<ItemType, int[]> m_Counts = new Dictionary<ItemType, int[]>();
        public Item CurrentPrimaryItem { get; private set; }
        public int PrimaryLoadedCount { get { return Count(0); } }
        public int PrimaryUnloadedCount { get { return Count(1); } }

        void Start()
        {
            CurrentPrimaryItem = GetComponentInChildren<Item>();
            EventHandler.ExecuteEvent(gameObject, "OnInventoryPrimaryItemChange", CurrentPrimaryItem);
        }

        int Count(int index)
        {
            int[] counts;
            return CurrentPrimaryItem != null && CurrentPrimaryItem.ItemType != null && m_Counts.TryGetValue(CurrentPrimaryItem.ItemType, out counts) ? counts[index] : 0;
        }

        public void SetItemCount(ItemType itemType, int loadedCount, int unloadedCount) { m_Counts[itemType] = new[] { loadedCount, unloadedCount }; }
    }

    public class InventoryHandler : MonoBehaviour { }

    public class CameraState : ScriptableObject { }

    /// <summary>Third-person camera: follows Character; named states are switched on and off.</summary>
    public class CameraController : MonoBehaviour
    {
        internal static readonly List<CameraController> s_Enabled = new List<CameraController>();
        public CameraState[] CameraStates = new CameraState[0];
        readonly List<CameraState> m_ActiveStates = new List<CameraState>();

        /// <summary>
        /// Nothing here moves the camera except ImmediatePosition; Opsive's camera controller
        /// follows the character every frame.
        /// </summary>
        public GameObject Character { get; set; }

        void OnEnable() { s_Enabled.Add(this); }
        void OnDisable() { s_Enabled.Remove(this); }

        public CameraState StateWithName(string name)
        {
            foreach (var s in CameraStates) if (s != null && s.name == name) return s;
            return null;
        }

        public void ChangeState(CameraState state, bool activate)
        {
            // The list of active states is never read, so activating a state changes nothing about
            // the camera, unlike Opsive's camera, which applies the state's settings.
            m_ActiveStates.Remove(state);
            if (activate && state != null) m_ActiveStates.Add(state);
        }

        /// <summary>Snaps behind and above the character, looking at it.</summary>
        public void ImmediatePosition()
        {
            if (Character == null) return;
            var t = Character.transform;
            transform.position = t.position - t.forward * 4f + Vector3.up * 2f;
            transform.rotation = Quaternion.LookRotation(t.position + Vector3.up * 1.5f - transform.position, Vector3.up);
        }
    }

    public class CameraHandler : MonoBehaviour { }
}

namespace Opsive.ThirdPersonController.Input
{
    /// <summary>Reads the Unity input buttons.</summary>
    public class PlayerInput : MonoBehaviour
    {
        public virtual bool GetButton(string name) { return UnityEngine.Input.GetButton(name); }
        public virtual bool GetButtonDown(string name) { return UnityEngine.Input.GetButtonDown(name); }
    }
}

namespace Opsive.ThirdPersonController.Abilities
{
    public abstract class Ability : MonoBehaviour
    {
        protected RigidbodyCharacterController m_Controller;
        protected AnimatorMonitor m_AnimatorMonitor;
        protected Transform m_Transform;
        protected GameObject m_GameObject;
        internal bool active;

        public string InputName { get; set; } = "";

        protected virtual void Awake()
        {
            m_GameObject = gameObject;
            m_Transform = transform;
            m_Controller = GetComponent<RigidbodyCharacterController>();
            m_AnimatorMonitor = GetComponent<AnimatorMonitor>();
        }

        public virtual bool CanStartAbility() { return true; }
        protected virtual void AbilityStarted() { }
        protected virtual void AbilityStopped() { }
        public virtual bool Move() { return true; }
        public virtual string GetDestinationState(int layer) { return string.Empty; }
        public virtual bool UpdateMovement() { return true; }
        public virtual bool UpdateRotation() { return true; }

        internal void StartAbility() { active = true; AbilityStarted(); }

        public void StopAbility()
        {
            if (!active) return;
            active = false;
            AbilityStopped();
        }
    }
}

namespace Opsive.ThirdPersonController.Integration.FinalIK
{
    /// <summary>Holds the IK look target of the character.</summary>
    public class FinalIKControllerBridge : MonoBehaviour
    {
        public Transform m_Target;
        public bool updateTarget = true;
    }
}
