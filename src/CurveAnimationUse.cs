/// <summary>
/// Four uses of a curve animation, In, Out, Boop and None, numbered 0 to 3.
/// </summary>
public enum CurveAnimationUse
{
    In,
    Out,
    Boop,
    None
}
