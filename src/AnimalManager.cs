/*
 * Moves the portal target group to whichever portal becomes active, shuffles the shared list of
 * agent target points and hands one point to each camel group, passing over the point nearest the
 * offline car. It also holds three static events that other code raises through the Raise methods:
 * camel pick-up, camel at tent and camel death.
 */
using FenteRel.CSD;
using System;
using System.Collections.Generic;
using System.Linq;
using FenteRel.CSD.Portals;
using UnityEngine;

public class AnimalManager : Manager
{
    private void OnEnable()
    {
        PortalsManager.onPortalChanged += OnPortalChanged;
    }
    private void OnDisable()
    {
        PortalsManager.onPortalChanged -= OnPortalChanged;
    }

    public List<Transform> agentTargetPoints;
    public Transform portalTargets;

    public override void Awake()
    {
        base.Awake();
    }

    private void OnPortalChanged(int portalId)
    {
        Debug.Log("Portal Changed : " + portalId);
        var transform = PortalsManager.Instance.portals[portalId].transform;
        // Parenting to the portal and zeroing the local position puts the group on the portal's
        // origin; reparenting back keeps that world position under this manager.
        portalTargets.SetParent(transform);
        portalTargets.localPosition = Vector3.zero;
        portalTargets.SetParent(this.transform);
        // Shuffles by sorting on a fresh GUID per element and replaces the field with the new
        // order, so index lookups elsewhere see the shuffled list.
        agentTargetPoints = agentTargetPoints
          .OrderBy(a => Guid.NewGuid())
          .ToList();
        // Without an offline car, the first shuffled point stands in as the point to skip.
        Transform nearestTarget = agentTargetPoints[0];
        if (GetManager<OfflineModeGameManager>().offlineCar)
        {
            nearestTarget = GetNearestPointToCar(GetManager<OfflineModeGameManager>().offlineCar.transform);
        }
        // Example with three groups and the skipped point at shuffled index 1: group 0 gets point
        // 0, group 1 gets point 2 and group 2 gets point 3. When a point is skipped, the list
        // needs one more point than there are groups.
        int duplicates = 0;
        for (int i = 0; i < camelGroups.Count; i++)
        {
            if (agentTargetPoints[i].Equals(nearestTarget))
            {
                duplicates++;
            }
            camelGroups[i].RepositionAndSetNewTarget(agentTargetPoints[i + duplicates]);
        }
    }

    /// <summary>
    /// Linear scan that keeps the first closest point on ties; the list must hold at least one
    /// point.
    /// </summary>
    public Transform GetNearestPointToCar(Transform car)
    {
        Transform nearestPoint = agentTargetPoints[0];
        float shortestDistance = Vector3.Distance(agentTargetPoints[0].position, car.position);

        for (int i = 1; i < agentTargetPoints.Count; i++)
        {
            float distance = Vector3.Distance(agentTargetPoints[i].position, car.position);
            if (distance < shortestDistance)
            {
                nearestPoint = agentTargetPoints[i];
                shortestDistance = distance;
            }
        }

        return nearestPoint;
    }

    public delegate void OnCamelPickUp();
    public static event OnCamelPickUp onCamelPickUP;
    public static void RaiseOnCamelPickUp()
    {
        // Raising with no subscribers does nothing.
        if (onCamelPickUP != null)
            onCamelPickUP();
    }
    public delegate void OnCamelAtTent(Vector3 camelPointPosition);
    public static event OnCamelAtTent onCamelAtTent;
    public static void RaiseOnCamelAtTent(Vector3 camelPointPosition)
    {
        if (onCamelAtTent != null)
            onCamelAtTent(camelPointPosition);
    }

    public delegate void OnCamelDie(Vector3 camelPointPosition);
    public static event OnCamelDie onCamelDie;
    public static void RaiseOnCamelDie(Vector3 camelPointPosition)
    {
        if (onCamelDie != null)
            onCamelDie(camelPointPosition);
    }

    public List<FenteRel.CamelGroupController> camelGroups;
}
