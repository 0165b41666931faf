/*
 * Switches a camel between animated, agent-driven movement and a physics ragdoll. Awake gathers
 * the child transforms, the qualifying colliders and their rigidbodies, turns the ragdoll off, and
 * makes physics ignore contacts between those colliders and the controller's capsule colliders.
 * CamelDie turns off the controller, nav agent and animator, then enables the ragdoll and pushes
 * every body. ResetCamel reverses this, and pressing L calls it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FenteRel
{
	public class CamelRagdollController : MonoBehaviour
	{
		public CamelController camelController;
		public List<Transform> m_Transforms;
		public List<Collider> m_Colliders;
		public List<Rigidbody> m_Rigidbodies;
		public List<JointHelper> m_JointHelpers;
		/// <summary>
		/// Index-parallel to m_Transforms; it is filled with local positions at startup, and
		/// EnableRagdoll(true) overwrites the entries with world positions.
		/// </summary>
		public List<Vector3> m_PrevTransformPosition;

		private void Awake()
		{
			// This must run first, because the IgnoreCollision call below reads the controller's
			// capsule colliders.
			camelController = GetComponent<CamelController>();
			CatchRagdollComponents();
			EnableRagdoll(false);
			IgnoreCollision(m_Colliders.ToArray(), camelController.m_CapsuleColliders, true);
		}

		public void CamelDie(Vector3 force, Vector3 direction)
		{
			camelController.enabled = false;
			camelController.thisAgent.enabled = false;
			camelController.camelAnimator.enabled = false;
			EnableRagdoll(true);
			for (int i = 0; i < m_Rigidbodies.Count; i++)
			{
				// Each body gets 0.75 × |force| × direction at its own position; with |force| =
				// 100 and a unit direction, that is 75 along direction. A longer direction vector
				// scales the push further.
				m_Rigidbodies[i].AddForceAtPosition(0.75f * force.magnitude * (direction), m_Rigidbodies[i].transform.position);
			}
		}

		public void ResetCamel()
		{
			// CamelDie doesn't set isDie, so the code that marks the camel dead must set it, or
			// this reset does nothing.
			if (camelController.isDie)
			{
				camelController.isDie = false;
				EnableRagdoll(false);
				camelController.ToggleCollider(true);
				camelController.enabled = true;
				camelController.thisAgent.enabled = true;
				camelController.camelAnimator.enabled = true;
			}
		}

		void Update()
		{
			if (Input.GetKeyDown(KeyCode.L))
			{
				ResetCamel();
			}
		}

		private void CatchRagdollComponents()
		{
			m_Transforms = new List<Transform>();
			m_Colliders = new List<Collider>();
			m_Rigidbodies = new List<Rigidbody>();
			m_PrevTransformPosition = new List<Vector3>();
			Transform[] tr = GetComponentsInChildren<Transform>();
			for (int i = 0; i < tr.Length; i++)
			{
				if (tr[i].gameObject == this.gameObject)
					continue;

				m_Transforms.Add(tr[i]);
				m_PrevTransformPosition.Add(tr[i].localPosition);
			}

			Collider[] col = GetComponentsInChildren<Collider>();
			for (int i = 0; i < col.Length; i++)
			{
				// Triggers, the root's own collider and any object named "CarDetectDetector" stay
				// out of the ragdoll set.
				if (col[i].isTrigger || col[i].transform.Equals(this.transform) || col[i].transform.name.Equals("CarDetectDetector"))
					continue;

				m_Colliders.Add(col[i]);
				// The body is read from the collider's own object, so a body carrying two accepted
				// colliders is added twice.
				Rigidbody r = col[i].GetComponent<Rigidbody>();
				if (r != null)
				{
					m_Rigidbodies.Add(r);
					JointHelper jointHelper = r.GetComponent<JointHelper>();
					if (jointHelper)
					{
						m_JointHelpers.Add(jointHelper);
					}
					r.mass = 5;
				}

			}
		}

		public void EnableRagdoll(bool enable)
		{

			if (enable)
			{
				for (int i = 0; i < m_Transforms.Count; i++)
				{
					m_PrevTransformPosition[i] = m_Transforms[i].position;
				}
			}

			for (int i = 0; i < m_Colliders.Count; i++)
			{ //Enable/Disable ragdoll Colliders;
				m_Colliders[i].enabled = enable;
			}

			for (int i = 0; i < m_Rigidbodies.Count; i++)
			{// Enable Ragdoll Rigidbodies;
				m_Rigidbodies[i].mass = 5;
				m_Rigidbodies[i].interpolation = enable ? RigidbodyInterpolation.Interpolate : RigidbodyInterpolation.None;
				m_Rigidbodies[i].useGravity = enable;
				m_Rigidbodies[i].isKinematic = !enable;
				// When disabled, the bodies are kinematic and fully frozen. detectCollisions stays
				// true, but the colliders were already switched off above.
				m_Rigidbodies[i].constraints = enable ? RigidbodyConstraints.None : RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePosition;
				m_Rigidbodies[i].detectCollisions = true;

			}

			for (int i = 0; i < m_JointHelpers.Count; i++)
			{
				m_JointHelpers[i].enabled = enable;
			}
		}

		/// <summary>
		/// Calls Physics.IgnoreCollision for every pair, which is c1.Length × c2.Length calls.
		/// </summary>
		public void IgnoreCollision(Collider[] c1, Collider[] c2, bool ignore)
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
}
