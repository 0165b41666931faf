/*
 * Polls a server every five seconds in an endless coroutine. Each request carries an authorization
 * header and passes the previous reply back in the query string. A speed hack is reported to the
 * game manager whenever the trimmed, lower-cased reply is "false".
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using static FenteRel.CSD.Manager;
namespace speedhackdetector
{
    class CustomeSpeedDetector : MonoBehaviour
    {

        public ObscuredString headerAuthorization;
        public ObscuredString apiUrl = string.Empty;
        public ObscuredString lastValue = "0";
        public void Start()
        {
            // Started by name, so StopCoroutine with the same string can end it.
            StartCoroutine("SpeedDetector");
        }

        System.Collections.IEnumerator SpeedDetector()
        {
            while (true)
            {
                var header = new System.Collections.Generic.Dictionary<string, string>();
                header.Add("Authorization", headerAuthorization.ToString());
                WWW w = new WWW(GetUrl(), null, header);
                yield return w;
                // A failed request leaves lastValue unchanged, and the loop simply waits for the
                // next poll.
                if (string.IsNullOrEmpty(w.error))
                {
                    lastValue = w.text.Trim().ToLower();
                    if (lastValue.Equals("false"))
                    {
                        SpeedHackDetected();
                    }
                }
                yield return new WaitForSecondsRealtime(5.0f); // pause for 5 seconds before continuing
            }
        }
        void SpeedHackDetected()
        {
            Debug.Log("Madarchod Detected");

            GameManager.OnGameHack("Speed Hack");
        }

        string GetUrl()
        {
            // The first request sends a=0; later ones send the previous reply, such as a=true.
            return apiUrl + "?a=" + lastValue;
        }
    }
}
