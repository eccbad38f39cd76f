using System;

/// <summary>
/// Stat changes of a character. healthAdd adds to the base 100 health; sizeMultiplier scales the
/// body (1 leaves it). Adding mods and subtracting the same mods again gives back the start.
/// </summary>
[Serializable]
public class CharacterStatMods
{
    public int healthAdd;
    public float sizeMultiplier = 1f;
    public float selfKnockbackMultiplier = 1f;

    /// <summary>
    /// Health as a multiple of the base 100: healthAdd 100 gives 2.
    /// </summary>
    public float Health()
    {
        return (100f + healthAdd) / 100f;
    }

    public static CharacterStatMods operator +(CharacterStatMods a, CharacterStatMods b)
    {
        return new CharacterStatMods
        {
            healthAdd = a.healthAdd + b.healthAdd,
            sizeMultiplier = a.sizeMultiplier * b.sizeMultiplier,
            selfKnockbackMultiplier = a.selfKnockbackMultiplier
        };
    }

    public static CharacterStatMods operator -(CharacterStatMods a, CharacterStatMods b)
    {
        return new CharacterStatMods
        {
            healthAdd = a.healthAdd - b.healthAdd,
            sizeMultiplier = a.sizeMultiplier / b.sizeMultiplier,
            selfKnockbackMultiplier = a.selfKnockbackMultiplier
        };
    }
}
