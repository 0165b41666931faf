/*
 * Serializable string-argument UnityEvent, so string callbacks can be wired in the Inspector.
 */
using UnityEngine.Events;
using UnityEngine;

namespace FenteRel.CSD.Utility
{
    [System.Serializable]
    public class UnityEventString : UnityEvent<string>
    {
    }
}
