/*
 * Base asset for the variable types, giving each one an OnValueChange event hidden in the
 * inspector.
 */
using UnityEngine.Events;
using UnityEngine;

namespace FenteRel.ScriptableFramework.Variables
{
    public abstract class Variable : ScriptableObject
    {
        [HideInInspector]
        public UnityEvent OnValueChange;
    }
}
