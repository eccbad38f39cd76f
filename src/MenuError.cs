/// <summary>
/// Four byte-sized menu errors, numbered 0 (None) to 3 (TokenError).
/// </summary>
public enum MenuError : byte
{
    None,
    Disconnect,
    InternalServerError,
    TokenError
}
