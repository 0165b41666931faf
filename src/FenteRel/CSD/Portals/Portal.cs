/*
 * Holds one portal's id, its bounds and the ids of up to eight adjacent portals. GetPortalsId
 * turns slot indices into neighbour ids, skipping negative entries.
 */
using System.Collections.Generic;
using UnityEngine;
namespace FenteRel.CSD.Portals
{
    public class Portal : MonoBehaviour
    {
        public int id;
        public int prefabId;
        public bool active;
        [HideInInspector]
        public float m_sizeX;
        [HideInInspector]
        public float m_sizeY;
        [HideInInspector]
        public float m_sizeZ;
        [HideInInspector]
        public Bounds m_bounds;
        [HideInInspector]
        public int[] adjacentPortals = new int[8];

        private PortalsManager m_manager;

        internal int test;

        /// <summary>
        /// Every index must be in 0..7. For example, with adjacentPortals[0] = 5, [4] = 9 and [1] =
        /// -1, indices {0, 4, 1} return {5, 9}.
        /// </summary>
        public int[] GetPortalsId(int[] indices)
        {
            List<int> ids = new List<int>();
            for (int i = 0; i < indices.Length; i++)
            {
                if (adjacentPortals[indices[i]] >= 0)
                {
                    ids.Add(adjacentPortals[indices[i]]);
                }
            }
            return ids.ToArray();
        }
    }
}
