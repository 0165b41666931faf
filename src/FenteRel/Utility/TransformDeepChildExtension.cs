/*
 * Depth-first search for a descendant by name: tries this transform's direct Find first, then
 * recurses into each child in order, returning the first match or null.
 */
using UnityEngine;
namespace FenteRel.Utility
{
    public static class TransformDeepChildExtension
    {
        public static Transform FindDeepChild(this Transform aParent, string aName)
        {
            var result = aParent.Find(aName);
            if (result != null)
                return result;
            foreach (Transform child in aParent)
            {
                result = child.FindDeepChild(aName);
                if (result != null)
                    return result;
            }
            return null;
        }
    }
}
