using UnityEngine;
using Photon;
using VehiclePhysics;
using FenteRel.CSD.Data;
using FenteRel.CSD.Data.InputControl;

namespace FenteRel.CSD.Network
{
    /// <summary>
    /// Has no members, so it adds nothing beyond PunBehaviour.
    /// </summary>
    public class PhotonCarInputSynch : PunBehaviour
    {

    }
}
