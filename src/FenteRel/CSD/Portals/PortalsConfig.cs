/*
 * An asset holding a load type and per-portal data, which PortalsManager searches by portal id to
 * find a scene name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using ProceduralWorlds.UI.ProgressBar;
namespace FenteRel.CSD.Portals
{
    [CreateAssetMenu(fileName = "Portal Config", menuName = "CSD/Portals/Create Config",order =1)]
    public class PortalsConfig : ScriptableObject
    {
        public LoadType loadType;
        [HideInInspector]
        public PortalData[] portalData;
    }
}
