/*
 * Turns a ConstantForce into a pull toward this object, like planet gravity. The target's
 * rigidbody loses built-in gravity, and each frame the force is re-aimed at this object with its
 * magnitude kept. Trail updaters in custom-axis raycast mode get the force direction as their
 * raycast axis.
 */
using System.Collections.Generic;
using UnityEngine;

public class MT_ExamplePlanetGravity : MonoBehaviour
{
    public ConstantForce Target;

    private MT_MeshTrail.MT_SnowMeshTrailUpdater[] CustomRaycastAxisTrails;

    void Start()
    {
        Rigidbody rb = Target.GetComponentInChildren<Rigidbody>();
        if (rb != null)
        {
            rb.useGravity = false;
        }

        // The true argument includes inactive children.
        List<MT_MeshTrail.MT_SnowMeshTrailUpdater> trails = new List<MT_MeshTrail.MT_SnowMeshTrailUpdater>(Target.GetComponentsInChildren<MT_MeshTrail.MT_SnowMeshTrailUpdater>(true));
        // Iterating backwards lets RemoveAt run without shifting entries that have not been
        // visited yet.
        for (int i = trails.Count - 1; i >= 0; i--)
        {
            if (trails[i].RaycastMode != MT_MeshTrail.MT_SnowMeshTrailUpdater.ERaycastMode.CUSTOM_AXIS)
            {
                trails.RemoveAt(i);
            }
        }

        CustomRaycastAxisTrails = trails.ToArray();
    }

    void Update()
    {
        if (Target != null)
        {
            // Keeps the force's magnitude; a zero force stays zero.
            Target.force = (transform.position - Target.transform.position).normalized * Target.force.magnitude;
        }

        if (CustomRaycastAxisTrails != null)
        {
            for (int i = 0; i < CustomRaycastAxisTrails.Length; i++)
            {
                MT_MeshTrail.MT_SnowMeshTrailUpdater trail = CustomRaycastAxisTrails[i];
                if (trail != null)
                {
                    trail.RaycastCustomAxis = Target.force.normalized;
                }
            }
        }
    }
}
