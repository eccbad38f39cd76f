/// <summary>
/// Holds the gear slot types; a character wears at most one gear item per type.
/// </summary>
public static class Gear
{
    public enum GearType
    {
        Hat,
        Glasses,
        Shirt,
        Pants,
        Shoes
    }
}
