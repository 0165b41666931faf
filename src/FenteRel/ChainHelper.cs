/*
 * Acts as a chain end that hooks a Draggable on contact. When it hits something with a Draggable
 * parent and holds no joint, it adds a HingeJoint to the hit object and stores itself on the
 * draggable. Camels attach to helperBody, which is moved to an offset from this object every
 * physics step. Other types attach directly to this body and hide the spike ball. It then ignores
 * contacts between the draggable's colliders and jointColliders and raises the pickup event.
 * Draggable later destroys the joint and clears the link.
 */
using System.Collections;
using System.Collections.Generic;
using FenteRel.CSD;
using UnityEngine;

namespace FenteRel
{
	public class ChainHelper : MonoBehaviour
	{
		private OfflineModeGameManager m_OfflineModeGameManager;
		public OfflineModeGameManager OfflineModeGameManager
		{
			get
			{
				if (m_OfflineModeGameManager == null)
				{
					// The manager is looked up lazily and cached once found.
					m_OfflineModeGameManager = Manager.GetManager<OfflineModeGameManager>();
				}
				return m_OfflineModeGameManager;
			}
		}

		public bool isChained = false;
		public HingeJoint linkedJoint;
		public Rigidbody thisBody;
		public Transform helperTransform;
		public Rigidbody helperBody;
		public Vector3 helperOffset;
		public List<Collider> jointColliders;
		public MeshRenderer spikeBallRenderer;
		public float connectedBodyMass;
		public Vector3 targetAxis = Vector3.one;
		public int breakForce = 20000;
		private void Awake()
		{
			spikeBallRenderer = GetComponent<MeshRenderer>();
			thisBody = GetComponent<Rigidbody> ();
		}

		private void FixedUpdate()
		{
			// Camel joints connect to helperBody, so this keeps their pivot at the chain end plus
			// helperOffset.
			helperBody.MovePosition(transform.position + helperOffset);
		}

		private void OnCollisionEnter(Collision other)
		{
			// The null check allows only one attachment at a time. After Draggable destroys the
			// joint, Unity's == null becomes true and a new pickup can happen.
			if (linkedJoint == null && other.transform.GetComponentInParent<Draggable>() != null)
			{
				Draggable draggable = other.transform.GetComponentInParent<Draggable>();
				draggable.chainHelper = this;

				if(draggable.draggableType==DraggableType.Camel)
				{
					// The anchor is the first contact point, converted into the hit object's local
					// space.
					AddCamel(other.gameObject, other.transform.InverseTransformPoint(other.contacts[0].point));
					IgnoreCollision(draggable.ragdollController.m_Colliders, jointColliders, true);
				}
				else
				{
					AddChestBox(other.gameObject, Vector3.zero);
					List<Collider> cols = new List<Collider>();
					cols.Add(draggable.thisCollider);
					IgnoreCollision(cols, jointColliders, true);
				}
			}
		}

		public void IgnoreCollision(List<Collider> c1, List<Collider> c2, bool ignore)
		{
			if (c1 != null && c1.Count > 0 && c2 != null && c2.Count > 0)
			{
				foreach (var col1 in c1)
				{
					foreach (var col2 in c2)
					{
						Physics.IgnoreCollision(col1, col2, ignore);
					}
				}
			}
		}
		/// <summary>
		/// Waits one second before applying, so a released item doesn't snap straight back into the
		/// chain colliders.
		/// </summary>
		public IEnumerator WaitAndEnbaleCollidsion(List<Collider> c1, List<Collider> c2, bool ignore)
		{
			yield return new WaitForSeconds(1);
			IgnoreCollision(c1, c2, ignore);
		}

		public void AddCamel(GameObject targetObject, Vector3 anchorePoint)
		{
			linkedJoint = targetObject.AddComponent<HingeJoint>();
			linkedJoint.axis = targetAxis;
			linkedJoint.breakForce = breakForce;
			linkedJoint.anchor = anchorePoint;
			linkedJoint.connectedMassScale = connectedBodyMass;
			linkedJoint.connectedBody = helperBody;
			// This raises the hooked body's mass while it is dragged; Draggable sets it back to 5
			// on release.
			linkedJoint.GetComponent<Rigidbody>().mass = 100;
			linkedJoint.useLimits = true;
			linkedJoint.limits = new JointLimits{ min = -25, max = 25 };

			AnimalManager.RaiseOnCamelPickUp();
		}

		public void AddChestBox(GameObject targetObject, Vector3 anchorePoint)
		{
			spikeBallRenderer.enabled = false;
			linkedJoint = targetObject.AddComponent<HingeJoint>();
			// With auto-configure off and both anchors at zero, the hooked object's origin is
			// pinned to this body's origin.
			linkedJoint.autoConfigureConnectedAnchor = false;
			linkedJoint.axis = Vector3.one;
			linkedJoint.breakForce = breakForce;
			linkedJoint.anchor = anchorePoint;
			linkedJoint.connectedAnchor = Vector3.zero;
			linkedJoint.connectedBody = thisBody;
			AnimalManager.RaiseOnCamelPickUp();
		}
		public void AddTreasureBox()
		{

		}

		public void DetachChain()
		{
			Debug.Log("Detaching Chain");
			if(OfflineModeGameManager)
			{
				OfflineModeGameManager.IsChainAttached=false;
			}
			// Destroys the parent, which takes the whole chain hierarchy with it; transform.parent
			// must exist.
			Destroy(transform.parent.gameObject);
		}
	}
}
