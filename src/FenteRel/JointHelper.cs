/*
 * Keeps a ragdoll joint body near its rest spot. When the body is non-kinematic and its local
 * position is more than 1 unit from the one cached in Awake, it zeros the motion and snaps the
 * body back. On a joint break it notifies the parent Draggable and detaches any ChainHelper under
 * its parent.
 */
using UnityEngine;

namespace FenteRel
{
	public class JointHelper : MonoBehaviour
	{
		public Rigidbody thisBody;
		public Vector3 cachedLocalPosition;
		public CamelController camelController;

		private void Awake()
		{
			camelController = GetComponentInParent<CamelController>();
			thisBody = GetComponent<Rigidbody>();
			cachedLocalPosition = transform.localPosition;
		}

		private void FixedUpdate()
		 {
		 	 // For example, a drift of 1.2 units triggers the reset, while 0.9 units does not.
		 	 if(camelController && !thisBody.isKinematic && Vector3.Distance(transform.localPosition, cachedLocalPosition) > 1f)
		 	 {
		 	 	thisBody.velocity = Vector3.zero;
		 	 	thisBody.angularVelocity = Vector3.zero;
		 	 	transform.localPosition = cachedLocalPosition;
		 	 }
		}

		private void OnJointBreak(float breakForce)
		{
			Draggable draggable = GetComponentInParent<Draggable>();
			if (draggable)
			{
				draggable.OnJointBreak(breakForce);
			}
			// The search starts at the parent, so it covers siblings and this object's children; a
			// parent must exist.
			ChainHelper chainHelper = transform.parent.GetComponentInChildren<ChainHelper>();
			if(chainHelper)
			{
				chainHelper.DetachChain();
			}
		}

	}
}
