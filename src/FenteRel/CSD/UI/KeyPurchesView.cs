/*
 * Declares a View subclass with no members, so its behaviour comes entirely from View.
 */
using UnityEngine;

namespace FenteRel.CSD.UI
{
    public class KeyPurchesView : View
    {

    }
}
