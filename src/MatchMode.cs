/// <summary>
/// Three byte-sized match modes; the declared order SOLO, SQUAD, DUO gives 0 to 2.
/// </summary>
public enum MatchMode : byte
{
    SOLO,
    SQUAD,
    DUO
}
