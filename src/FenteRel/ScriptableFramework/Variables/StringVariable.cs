/*
 * Asset holding one serialized string that starts empty rather than null; setting Value does not
 * raise OnValueChange.
 */
using UnityEngine;

namespace FenteRel.ScriptableFramework.Variables
{
    [CreateAssetMenu(menuName = "Scriptable Framework/Variables/StringVariable")]
    public class StringVariable : Variable
    {
        [SerializeField] private string value = string.Empty;
        public string Value { get => value; set => this.value = value; }
    }
}
