/*
 * Tracks which portal region an actor is in and which nearby portals should be active, announcing
 * changes through static delegates. Awake maps portal ids to list indices, and Start activates the
 * portal whose bounds hold the actor. Each Update first tests whether the actor is within
 * safeZoneRadius of the active portal's centre; if so, other active portals are deactivated once.
 * Otherwise it finds the containing portal and works out which quarter around its centre the actor
 * is in. When that quarter changes, it activates the neighbours on that side and deactivates the
 * rest. m_activatedPortals holds list indices; the activate and deactivate delegates receive
 * portal ids.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
namespace FenteRel.CSD.Portals
{
    public class PortalsManager : MonoBehaviour
    {
        public static PortalsManager Instance;
        /// <summary>
        /// The activation and deactivation delegates receive portal ids; onPortalChanged receives a
        /// list index.
        /// </summary>
        public delegate void OnPortalActivated(int portalId);
        public static OnPortalActivated onPortalActivated;

        public delegate void OnPortalDeactivated(int portalId);
        public static OnPortalDeactivated onPortalDeactivated;

        public delegate void OnPortalChanged(int portalId);
        public static OnPortalChanged onPortalChanged;

        [HideInInspector]
        public List<Portal> portals = new List<Portal>();
        [HideInInspector]
        public int m_safePortalIndex = -1;
        /// <summary>
        /// Index into portals, or -1 until the actor is found inside some portal's bounds.
        /// </summary>
        private int m_ActivePortalIndex = -1;

        [Tooltip("Safe zone radius of a actor, when actor in safe zone, only current portal is activated")]
        public float safeZoneRadius;

        public Transform actor;

        [HideInInspector]
        public List<int> m_activatedPortals = new List<int>();

        /// <summary>
        /// The quarter from 0 to 3 that CheckCorner last matched; it stays unchanged in the dead
        /// bands near the axes.
        /// </summary>
        private int m_corner;

        public PortalsConfig config;

        private Dictionary<int, int> m_portalsMap = new Dictionary<int, int>();

        /// <summary>
        /// Raises onPortalChanged only when the value differs. It fires before the new value is
        /// stored, so handlers that read ActivePortalIndex still see the old index.
        /// </summary>
        public int ActivePortalIndex
        {
            get
            {
                return m_ActivePortalIndex;
            }
            set
            {
                if (m_ActivePortalIndex != value)
                {
                    RaiseOnPortalChanged(value);
                }
                m_ActivePortalIndex = value;
            }
        }

        /// <summary>
        /// Keeps DeactivateOtherPortals to one run per stay in the safe zone; it is cleared as soon
        /// as the actor leaves.
        /// </summary>
        bool m_deactivatePortalOnSafe;

        public static void RaiseOnPortalChanged(int portalId)
        {
            if (onPortalChanged != null)
            {
                onPortalChanged(portalId);
            }
        }

        private int[] _topRightIndices;
        /// <summary>
        /// The three slots of a portal's adjacentPortals used for each corner; each triple shares
        /// its end slots with the triples next to it. Each array is built the first time it is
        /// used.
        /// </summary>
        public int[] TopRightIndices
        {
            get
            {
                if(_topRightIndices == null)
                {
                    _topRightIndices = new int[] { 0, 4, 1 };
                }
                return _topRightIndices;
            }
        }

        private int[] _bottomRightIndices;
        public int[] BottomRightIndices
        {
            get
            {
                if (_bottomRightIndices == null)
                {
                    _bottomRightIndices = new int[] { 1, 5, 2 };
                }
                return _bottomRightIndices;
            }
        }

        private int[] _bottomLeftIndices;
        public int[] BottomLeftIndices
        {
            get
            {
                if (_bottomLeftIndices == null)
                {
                    _bottomLeftIndices = new int[] { 2, 6, 3 };
                }
                return _bottomLeftIndices;
            }
        }

        private int[] _topLeftIndices;
        public int[] TopLeftIndices
        {
            get
            {
                if (_topLeftIndices == null)
                {
                    _topLeftIndices = new int[] { 3, 7, 0 };
                }
                return _topLeftIndices;
            }
        }

        /// <summary>
        /// Starts at -1 so the first corner found counts as a change.
        /// </summary>
        private int prevCornar = -1;

        void Awake()
        {
            Instance = this;
            MapPortals();
        }

        void Start()
        {
            SetInitialActivePortal();
        }

        #region Portals Map Algorithm
        /// <summary>
        /// Order matters: the safe-zone test uses last frame's active portal, and the corner is
        /// only computed once some portal holds the actor.
        /// </summary>
        void Update()
        {
            CheckSafePortal();
            if (m_safePortalIndex == -1)
            {
                m_deactivatePortalOnSafe = false;
                CheckActivePortalPrecise();
                // Until the actor is inside some portal there is no corner to check.
                if (ActivePortalIndex >= 0)
                {
                    CheckCorner();
                    CheckCornerChange();
                }
            }
            else
            {
                if (!m_deactivatePortalOnSafe)
                {
                    m_deactivatePortalOnSafe = true;
                    DeactivateOtherPortals();
                }
            }
        }
        #endregion

        #region Utility Functions
        /// <summary>
        /// Returns null for an id that was not in the list when Awake ran.
        /// </summary>
        public Portal GetPortal(int portalId)
        {
            if (m_portalsMap.ContainsKey(portalId))
            {
                return portals[m_portalsMap[portalId]];
            }
            return null;
        }

        /// <summary>
        /// Linear search of the config; returns an empty string when no entry matches.
        /// </summary>
        public string GetPortalSceneName(int portalId)
        {
            for (int i = 0; i < config.portalData.Length; i++)
            {
                if (config.portalData[i].portalId == portalId) return config.portalData[i].sceneName;
            }
            return string.Empty;
        }

        /// <summary>
        /// Activates only the first portal containing the actor; neighbours come later, when the
        /// first corner check sees a change.
        /// </summary>
        void SetInitialActivePortal()
        {
            for (int i = 0; i < portals.Count; i++)
            {
                if (portals[i].m_bounds.Contains(actor.position))
                {
                    ActivePortalIndex = i;
                    if (!m_activatedPortals.Contains(ActivePortalIndex))
                    {
                        m_activatedPortals.Add(ActivePortalIndex);
                        if (onPortalActivated != null)
                        {
                            onPortalActivated(portals[ActivePortalIndex].id);
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Dictionary.Add throws if two portals share an id.
        /// </summary>
        void MapPortals()
        {
            m_portalsMap = new Dictionary<int, int>();
            for (int i = 0; i < portals.Count; i++)
            {
                m_portalsMap.Add(portals[i].id, i);
            }
        }

        /// <summary>
        /// Measures 3D distance to the portal's transform position, not to its bounds centre.
        /// </summary>
        void CheckSafePortal()
        {
            if (ActivePortalIndex >= 0 && Vector3.Distance(actor.position, portals[ActivePortalIndex].transform.position) <= safeZoneRadius)
            {
                m_safePortalIndex = ActivePortalIndex;
            }
            else
            {
                m_safePortalIndex = -1;
            }
        }

        void CheckActivePortal()
        {
            int[] adjacentPortals = portals[ActivePortalIndex].GetPortalsId(GetAdjucentIndices());
            for (int i = 0; i < adjacentPortals.Length; i++)
            {
                if (portals[m_portalsMap[adjacentPortals[i]]].m_bounds.Contains(actor.position))
                {
                    ActivePortalIndex = m_portalsMap[adjacentPortals[i]];
                    if (!m_activatedPortals.Contains(ActivePortalIndex))
                    {
                        m_activatedPortals.Add(ActivePortalIndex);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Scans every portal each frame and the first one that contains the actor wins, so
        /// overlapping bounds favour the lower index. If none contains it, ActivePortalIndex keeps
        /// its previous value.
        /// </summary>
        void CheckActivePortalPrecise()
        {
            for (int i = 0; i < portals.Count; i++)
            {
                if (portals[i].m_bounds.Contains(actor.position))
                {
                    ActivePortalIndex = i;
                    if (!m_activatedPortals.Contains(ActivePortalIndex))
                    {
                        // Later Update steps index portals with ActivePortalIndex once it is valid
                        // (not -1).
                        m_activatedPortals.Add(ActivePortalIndex);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// The angle is a bearing from the portal centre, 0° along +z and 90° along +x. Offset (1,
        /// 1) gives 45° and corner 0, (1, -1) gives 135° and corner 1, and (-1, -1) gives -135° and
        /// corner 2. Within 2° of an axis no branch matches and m_corner keeps its value.
        /// </summary>
        void CheckCorner()
        {
            float angle = GetAngleInDeg(portals[ActivePortalIndex].transform.position, actor.position);
            if (angle >= 2 && angle <= 88)
            {
                m_corner = 0;
            }
            else if (angle >= 92 && angle <= 178)
            {
                m_corner = 1;
            }
            else if (angle <= -92 && angle >= -178)
            {
                m_corner = 2;
            }
            else if (angle <= -2 && angle >= -88)
            {
                m_corner = 3;
            }
        }

        /// <summary>
        /// Rebuilds the active set only when the quarter actually changes, not every frame.
        /// </summary>
        void CheckCornerChange()
        {
            if (m_corner != prevCornar)
            {
                prevCornar = m_corner;
                int[] portalIds = GetAdjucentPortals(GetAdjucentIndices());
                ActivateDeactiveAdjucentPortals(portalIds);
            }
        }

        /// <summary>
        /// The new set is the given neighbours plus the active portal; activation fires for
        /// neighbours that were not active before, and deactivation fires for earlier ones that
        /// were dropped. For example, with previous {5, 3}, neighbours at indices {4, 6} and active
        /// portal 5: 4 and 6 activate, 3 deactivates, and the result is {4, 6, 5}. An id missing
        /// from the map throws KeyNotFoundException.
        /// </summary>
        void ActivateDeactiveAdjucentPortals(int[] portalsId)
        {
            List<int> tempActivatedPortals = new List<int>(m_activatedPortals);

            m_activatedPortals.Clear();

            for (int i = 0; i < portalsId.Length; i++)
            {
                if(!tempActivatedPortals.Contains(m_portalsMap[portalsId[i]]) && onPortalActivated != null)
                {
                    onPortalActivated(portalsId[i]);
                }
                if (!m_activatedPortals.Contains(m_portalsMap[portalsId[i]]))
                {
                    m_activatedPortals.Add(m_portalsMap[portalsId[i]]);
                }
            }

            if (!m_activatedPortals.Contains(ActivePortalIndex))
            {
                m_activatedPortals.Add(ActivePortalIndex);
            }
            for (int i = 0; i < tempActivatedPortals.Count; i++)
            {
                if(!m_activatedPortals.Contains(tempActivatedPortals[i]) && onPortalDeactivated != null)
                {
                    onPortalDeactivated(portals[tempActivatedPortals[i]].id);
                }
            }
        }

        /// <summary>
        /// Does nothing when only one portal is active. It resets both corner fields to -1, so
        /// after leaving the safe zone the first corner found counts as a change and brings the
        /// neighbours back.
        /// </summary>
        void DeactivateOtherPortals()
        {
            if (m_activatedPortals.Count > 1)
            {
                for (int i = 0; i < m_activatedPortals.Count; i++)
                {
                    if (m_activatedPortals[i] != ActivePortalIndex)
                    {
                        if(onPortalDeactivated != null)
                        {
                            onPortalDeactivated(portals[m_activatedPortals[i]].id);
                        }
                    }
                }
                m_activatedPortals.Clear();
                m_activatedPortals.Add(ActivePortalIndex);
                m_corner = prevCornar = -1;
            }
        }

        /// <summary>
        /// Any value other than 0, 1 or 2 falls through to the top-left triple.
        /// </summary>
        int[] GetAdjucentIndices()
        {
            if (m_corner == 0)
            {
                return TopRightIndices;
            }
            else if (m_corner == 1)
            {
                return BottomRightIndices;
            }
            else if (m_corner == 2)
            {
                return BottomLeftIndices;
            }
            else
            {
                return TopLeftIndices;
            }
        }

        int[] GetAdjucentPortals(int[] indices)
        {
            return portals[ActivePortalIndex].GetPortalsId(indices);
        }

        /// <summary>
        /// Atan2 of the x difference over the z difference gives a bearing from +z toward +x, in
        /// -π..π.
        /// </summary>
        public float GetAngleInRad(Vector3 vec1, Vector3 vec2)
        {
            return Mathf.Atan2(vec2.x - vec1.x, vec2.z - vec1.z);
        }

        /// <summary>
        /// Converts to degrees in -180..180, the range CheckCorner tests.
        /// </summary>
        public float GetAngleInDeg(Vector3 vec1, Vector3 vec2)
        {
            return GetAngleInRad(vec1, vec2) * 180.0f / Mathf.PI;
        }
        #endregion
    }
}
