/*
 * Reports the car reaching a GameFinish-tagged trigger to the challenge manager, then disables
 * that trigger so it cannot fire again.
 */
using UnityEngine;
using FenteRel.CSD.UI;

public class ChallengeModeCar : MonoBehaviour
{
    void OnTriggerEnter(Collider c)
    {
        if (c.transform.CompareTag("GameFinish"))
        {
            FenteRel.CSD.Manager.GetManager<FenteRel.CSD.ChallengeModeGameManager>().OnPlayerCompleteChallenge(c.transform.position, false);
            c.enabled = false;
        }
    }
}
