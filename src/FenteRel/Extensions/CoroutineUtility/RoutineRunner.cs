using UnityEngine;

namespace FenteRel.Extensions.CoroutineUtility
{
    /// <summary>
    /// A scene object that runs coroutines for objects that may be disabled or destroyed
    /// (ScriptableObjects, views that hide). The first instance is kept across scene loads;
    /// later ones destroy themselves.
    /// </summary>
    public class RoutineRunner : MonoBehaviour
    {
        public static RoutineRunner Instance { get; private set; }

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        public static void Stop(Coroutine routine)
        {
            if (Instance != null && routine != null)
            {
                Instance.StopCoroutine(routine);
            }
        }
    }
}
