// The hack scene that GameManager.OnGameHack loads: a screen with the message and nothing else (the boot objects are gone).
using TMPro;
using UnityEngine;
using static Host.Build;

namespace Host
{
    public static class Hack
    {
        public static void Build()
        {
            var canvas = Make<Canvas>(null, "Hack");
            Make<TextMeshProUGUI>(canvas.transform, "Message").text = "HACK DETECTED";
            Activate();
        }
    }
}
