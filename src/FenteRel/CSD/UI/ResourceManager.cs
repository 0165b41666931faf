using UnityEngine;

namespace FenteRel.CSD.UI
{
    /// <summary>
    /// Takes back list rows that no longer have an entry. A returned row is only switched off: it
    /// stays where it is, and the scroll view that made it hands it out again from there.
    /// </summary>
    public class ResourceManager
    {
        private static ResourceManager s_Instance;

        public static ResourceManager Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new ResourceManager();
                }
                return s_Instance;
            }
        }

        public void ReturnObjectToPool(GameObject go)
        {
            go.SetActive(false);
        }
    }
}
