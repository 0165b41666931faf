/*
 * Defines a component whose Start and Update are empty, so it adds no per-frame behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.Events;
using Cinemachine;

namespace FenteRel.CSD.Utility
{
  public class TrackDollyCamController : MonoBehaviour
  {
    void Start()
    {
      
    }

    void Update()
    {
      
    }
  }
}
