/*
 * Asset holding one serialized bool; setting Value does not raise OnValueChange.
 */
using UnityEngine;

namespace FenteRel.ScriptableFramework.Variables
{
    [CreateAssetMenu(menuName = "Scriptable Framework/Variables/BooleanVariable")]
    public class BoolVariable : Variable
    {
        [SerializeField] bool value;
        public bool Value { get => value; set => this.value = value; }
    }
}
