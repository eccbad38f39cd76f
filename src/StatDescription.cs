using System;

/// <summary>
/// One tooltip line of a blessing: "amount    value", or specificText when it is set.
/// </summary>
[Serializable]
public class StatDescription
{
    public bool isPositive;
    public string amount;
    public string value;
    public string specificText;
}
