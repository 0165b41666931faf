/*
 * Declares a View subclass with no members of its own, so it only inherits View's behaviour.
 */
using UnityEngine;
using I2.Loc;

namespace FenteRel.CSD.UI
{
    public class CoinPurchesView : View
    {

    }
}
