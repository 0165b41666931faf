using UnityEngine;

namespace FenteRel.CSD.UI
{
    /// <summary>
    /// UI manager of the garage scene; it also holds the game mode pictures the room views show.
    /// </summary>
    public class GarageUIManager : UIManager
    {
        public Sprite freeRoamRenderer;
        public Sprite dragRaceRenderer;
        public Sprite climbingChallengeRenderer;
    }
}
