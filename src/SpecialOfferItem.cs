/*
 * Serializable data for one special-offer entry: type, count, name, sprite.
 */
using UnityEngine;

[System.Serializable]
public class SpecialOfferItem
{
    public SpecialOfferType specialOfferType;
    public int itemCount;
    public string itemName;
    public Sprite sprite;
}
