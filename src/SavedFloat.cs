/// <summary>
/// A named value that Player keeps between uses.
/// </summary>
public class SavedFloat
{
    public string floatName;
    public float value;

    public SavedFloat(string floatName, float value)
    {
        this.floatName = floatName;
        this.value = value;
    }
}
