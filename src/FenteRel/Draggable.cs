/*
 * Marks a rigidbody that a ChainHelper can hook, either a camel or another DraggableType.
 * ChainHelper sets chainHelper on contact. The link is released either when the joint breaks or
 * when this object enters a trigger tagged "CamelPoint". Both release paths destroy the hinge, let
 * contacts with the chain colliders resume after a second, clear chainHelper, and raise static
 * events that TentDirectionHelper listens to.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FenteRel
{

	public class Draggable : MonoBehaviour
	{
		public Rigidbody thisBody;
		public ChainHelper chainHelper;
		public CamelRagdollController ragdollController;
		public Collider thisCollider;
		public PhysicMaterial jointMaterial;
		public DraggableType draggableType = DraggableType.Camel;

		public delegate void OnDraggableItemCollect(Vector3 position);
		/// <summary>
		/// The events are static, so they are shared by every Draggable and fire whichever instance
		/// raises them.
		/// </summary>
		public static event OnDraggableItemCollect onDraggableItemCollect;

		public static void RaiseOnDraggableItemCollect(Vector3 position)
		{
			if (onDraggableItemCollect != null)
			{
				onDraggableItemCollect(position);
			}
		}


		public delegate void OnDraggableItemBreak();
		public static event OnDraggableItemBreak onDraggableItemBreak;

		public static void RaiseOnDraggableItemBreak()
		{
			if (onDraggableItemBreak != null)
			{
				onDraggableItemBreak();
			}
		}

		private void Awake()
		{
			thisCollider = GetComponent<Collider>();
			thisBody = GetComponent<Rigidbody>();
			ragdollController = GetComponentInParent<CamelRagdollController>();
		}

		/// <summary>
		/// Does nothing unless this item is currently chained; clearing chainHelper below makes any
		/// repeat call a no-op.
		/// </summary>
		public void OnJointBreak(float breakForce)
		{
			if (chainHelper)
			{
				Debug.Log($"A joint has just been broken!, force: {breakForce}");
				if(draggableType == DraggableType.Camel)
				{
					StartCoroutine(chainHelper.WaitAndEnbaleCollidsion(ragdollController.m_Colliders, chainHelper.jointColliders, false));
					// This restores the mass that AddCamel raised to 100 while the camel was
					// dragged.
					chainHelper.linkedJoint.GetComponent<Rigidbody>().mass = 5;
					Destroy(chainHelper.linkedJoint);
					chainHelper = null;
					RaiseOnDraggableItemBreak();
				}
				else
				{
					// The box is held kinematic for two frames while the joint is removed.
					StartCoroutine("KinematicForSomeFrameTime");
					List<Collider> cols = new List<Collider>();
					cols.Add(thisCollider);
					StartCoroutine(chainHelper.WaitAndEnbaleCollidsion(cols, chainHelper.jointColliders, false));
					Destroy(chainHelper.linkedJoint);
					chainHelper.spikeBallRenderer.enabled = true;
					chainHelper = null;
					RaiseOnDraggableItemBreak();
				}
			}
		}

		private void OnTriggerEnter(Collider other)
		{
			if (other.transform.CompareTag("CamelPoint") && chainHelper)
			{
				if(draggableType == DraggableType.Camel)
				{
					StartCoroutine(chainHelper.WaitAndEnbaleCollidsion(ragdollController.m_Colliders, chainHelper.jointColliders, false));
					chainHelper.linkedJoint.GetComponent<Rigidbody>().mass = 5;
					Destroy(chainHelper.linkedJoint);
					chainHelper = null;
					// Turning the ragdoll off and back on in one call reapplies the rigidbody
					// settings and re-records the positions.
					ragdollController.EnableRagdoll(false);
					ragdollController.EnableRagdoll(true);
					Debug.Log("Camel At Safe Place");
					// Called by name after 5 seconds to regroup the camel.
					Invoke("ResetCamel", 5f);
					AnimalManager.RaiseOnCamelAtTent(transform.position);
					RaiseOnDraggableItemCollect(transform.position);
				}
				else
				{
					StartCoroutine("KinematicForSomeFrameTime");
					List<Collider> cols = new List<Collider>();
					cols.Add(thisCollider);
					StartCoroutine(chainHelper.WaitAndEnbaleCollidsion(cols, chainHelper.jointColliders, false));
					// This runs alongside KinematicForSomeFrameTime, and both toggle isKinematic.
					// After two frames the box snaps to its local origin.
					StartCoroutine("WaitAndReposition");
					Destroy(chainHelper.linkedJoint);
					chainHelper.spikeBallRenderer.enabled = true;
					chainHelper = null;
					// The manager is passed the tent's transform.
					CSD.Manager.GetManager<CSD.OfflineModeGameManager>().OnChestRecoveredOnTent(other.transform);
					RaiseOnDraggableItemCollect(transform.position);
					Debug.Log("Box Removed");
				}
			}
		}

		IEnumerator KinematicForSomeFrameTime()
		{
			thisBody.isKinematic = true;
			// Two end-of-frame waits span two rendered frames.
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			thisBody.isKinematic = false;
		}

		void ResetCamel()
		{
			if (ragdollController)
			{
				// Requires a CamelGroupController and a CamelController among the parents.
				GetComponentInParent<CamelGroupController>().RepositionCamelWithGruoup(GetComponentInParent<CamelController>());
			}
		}

		IEnumerator WaitAndReposition()
		{
			thisBody.isKinematic = true;
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			thisBody.transform.localPosition = Vector3.zero;
			thisBody.transform.localRotation = Quaternion.identity;
			thisBody.isKinematic = false;
		}

		IEnumerator WaitAndDestroy()
		{
			yield return new WaitForSeconds(0.5f);
			Destroy(gameObject);
		}
	}
}
