/// <summary>
/// Rarity tier of a curse or blessing; its name is shown as is, e.g. "Rare blessing".
/// </summary>
public enum CurseList
{
    Common,
    Rare,
    Epic,
    Legendary
}
