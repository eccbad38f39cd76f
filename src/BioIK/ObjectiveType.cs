/*
 * Seven objective kinds, numbered 0 (Position) to 6 (Projection) in declared order.
 */
namespace BioIK
{
    public enum ObjectiveType
    {
        Position,
        Orientation,
        LookAt,
        Distance,
        Displacement,
        JointValue,
        Projection
    }
}
