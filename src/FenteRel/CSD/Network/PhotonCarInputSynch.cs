/*
 * An empty Photon behaviour that declares no members of its own.
 */
using UnityEngine;
using Photon;
using VehiclePhysics;
using FenteRel.CSD.Data;

namespace FenteRel.CSD.Network
{
    public class PhotonCarInputSynch : PunBehaviour
    {

    }
}
