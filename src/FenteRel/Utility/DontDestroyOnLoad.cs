/*
 * Keeps the object carrying this component alive across scene loads.
 */
using UnityEngine;

namespace FenteRel.Utility
{
    public class DontDestroyOnLoad : MonoBehaviour
    {
        void Awake()
        {
            DontDestroyOnLoad(this);
        }
    }
}
