using System;
using UnityEngine;

namespace FenteRel.CSD.AI
{
    /// <summary>
    /// How the drag race AI opponent looks: the name shown for it and the paint of its car.
    /// </summary>
    [Serializable]
    public class DragRaceAiConfig
    {
        public string playerName = "AI Racer";
        public Color selectedBodyColor = Color.white;
    }
}
