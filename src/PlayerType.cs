/// <summary>
/// Byte-sized player types with explicit values 0 to 3; TABG_UNDEFINED is 3.
/// </summary>
public enum PlayerType : byte
{
    TABG_FreePack = 0,
    TABG_Premium_Pack = 1,
    TABG_Founders_Pack = 2,
    TABG_UNDEFINED = 3,
}
