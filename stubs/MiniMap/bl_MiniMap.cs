// Stand-in for the MiniMap asset's bl_MiniMap: a holder of the target the map follows; nothing is drawn.
using UnityEngine;

public class bl_MiniMap : MonoBehaviour
{
    public GameObject m_Target;
}
