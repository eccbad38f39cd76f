/// <summary>
/// The three attachment points of a weapon slot in the inventory.
/// </summary>
public enum AttatchmentType
{
    Muzzle,
    Scope,
    Utlity
}
