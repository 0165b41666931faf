/*
 * Declares serializable concrete subclasses of the generic UnityEvent for float, bool, Vector2,
 * Vector3, pointer event data and an object and EventArgs pair, so that these events can be shown
 * and wired as fields in the Unity inspector.
 */
using UnityEngine;
using System;
using UnityEngine.Events;

namespace FenteRel.CSD.Utility
{
    #region U N I T Y   E V E N T

    [System.Serializable]
    public class UnityEventFloat : UnityEvent<float> { };

    [System.Serializable]
    public class UnityEventBool : UnityEvent<bool> { };

    [System.Serializable]
    public class UnityEventVector2 : UnityEvent<Vector2> { };

    [System.Serializable]
    public class UnityEventVector3 : UnityEvent<Vector3> { };

	[System.Serializable]
	public class UnityEventPointerData : UnityEvent<UnityEngine.EventSystems.PointerEventData> { };

    [System.Serializable]
    public class UnityGestureEvent : UnityEvent<object, EventArgs> { };

    #endregion
}
