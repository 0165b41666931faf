/*
 * Moves the reward chest to this chest point's position and rotation.
 */
using UnityEngine;

namespace FenteRel.CSD
{
    public class ChestPointHelper : MonoBehaviour
    {
        public Transform chestPoint, rewardChest;

        public void PlaceAtThisTent()
        {
            rewardChest.position = chestPoint.position;
            rewardChest.rotation = chestPoint.rotation;
        }
    }
}
