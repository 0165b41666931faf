/*
 * Keeps a group of camels moving to one shared target. Awake marks each member as a group camel
 * before any Start runs, so the camels skip their own random pick and come back here when they
 * arrive. The portal change in AnimalManager calls RepositionAndSetNewTarget to move the hidden
 * members to a new spawn point with a different destination. RepositionCamelWithGruoup puts one
 * camel back beside a living member.
 */
using System.Collections.Generic;
using UnityEngine;
using FenteRel.CSD;

namespace FenteRel
{
    public class CamelGroupController : MonoBehaviour
    {
        private AnimalManager m_AnimalManager;
        private AnimalManager AnimalManager { get { if (m_AnimalManager == null) m_AnimalManager = CSD.Manager.GetManager<AnimalManager>(); return m_AnimalManager; } }

        public List<CamelController> camels;
        private void Awake()
        {
            foreach (CamelController camel in camels)
            {
                camel.isGroupCamel = true;
            }
        }

        private void Start()
        {
            // Every member gets the same random point from the manager's list.
            AssignAgentRandomPoint();
        }

        public void AssignAgentRandomPoint()
        {
            Transform newAgentTarget = AnimalManager.agentTargetPoints[Random.Range(0, AnimalManager.agentTargetPoints.Count)];
            foreach (CamelController camel in camels)
            {
                camel.agentTarget = newAgentTarget;
            }
        }

        /// <summary>
        /// A camel on screen is left in place, so the player never sees it jump; the others are
        /// still moved.
        /// </summary>
        public void RepositionAndSetNewTarget(Transform newTraget)
        {
            // The camels spawn at newTraget but head for a different point, so they do not arrive
            // at once.
            Transform newCamelTarget = GetNewTarget(newTraget);
            foreach (CamelController camel in camels)
            {
                if (camel.isVisibleInCamera)
                    continue;
                camel.transform.position = newTraget.position;
                camel.agentTarget = newCamelTarget;
                camel.camelRagdollController.ResetCamel();
            }
        }

        public void RepositionCamelWithGruoup(CamelController camel)
        {
            CamelController newCamel = null;
            // The loop keeps the last living camel in the list, which may be the camel being
            // moved.
            foreach (CamelController cameltemp in camels)
            {
                if (!cameltemp.isDie)
                    newCamel = cameltemp;
            }
            // When every member is dead, nothing moves.
            if (newCamel)
            {
                camel.transform.position = newCamel.transform.position;
                camel.agentTarget = newCamel.agentTarget;
                camel.camelRagdollController.ResetCamel();
            }
        }

        public Transform GetNewTarget(Transform newTargetPosition)
        {
            Transform newAgentTarget = AnimalManager.agentTargetPoints[Random.Range(0, AnimalManager.agentTargetPoints.Count)];
            // Draws again until the position differs; with one point, or all points at that
            // position, the loop does not end.
            while (newAgentTarget.position == newTargetPosition.position)
            {
                newAgentTarget = AnimalManager.agentTargetPoints[Random.Range(0, AnimalManager.agentTargetPoints.Count)];
            }
            return newAgentTarget;
        }
    }
}
