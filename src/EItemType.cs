/// <summary>
/// The kind of an item; ItemDatabase builds a different item class for each. The names are the
/// values of the type attribute in the items XML.
/// </summary>
public enum EItemType
{
    Invalid,
    Simple,
    Weapon,
    Collectible,
    Consumable,
    Equippable,
    Vendible
}
