/*
 * Asset holding a GameObject reference. Each assignment to Value stores the reference and then
 * invokes the inherited OnValueChange, even when the same object is assigned again.
 */
using UnityEngine;

namespace FenteRel.ScriptableFramework.Variables
{
    [CreateAssetMenu(menuName = "Scriptable Framework/Variables/GameObjectVariable")]
    public class GameObjectVariableRuntime : Variable
    {
        [SerializeField]
        private GameObject value;
        public GameObject Value
        {
            get => value;
            set
            {
                this.value = value;
                OnValueChange.Invoke();
            }
        }

        private void OnEnable()
        {
        }

        private void OnDisable()
        {
            
        }
    }
}
