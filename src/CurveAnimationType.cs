/// <summary>
/// Four kinds of curve-driven animation, numbered 0 (Scale) to 3 (Rotation).
/// </summary>
public enum CurveAnimationType
{
    Scale,
    Position,
    RectPosition,
    Rotation
}
