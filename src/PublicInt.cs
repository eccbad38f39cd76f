using UnityEngine;

/// <summary>
/// A number set on the object, such as which of a player's blessing objects this is.
/// </summary>
public class PublicInt : MonoBehaviour
{
    public int publicInt;
}
