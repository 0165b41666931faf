/// <summary>
/// What a special offer item grants: the kinds a remote special offer carries (coin, key, part, chest).
/// </summary>
public enum SpecialOfferType
{
    Coin,
    Key,
    Part,
    Chest
}
