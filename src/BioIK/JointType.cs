/*
 * Two joint kinds, Rotational (0) and Translational (1).
 */
namespace BioIK
{
    public enum JointType
    {
        Rotational,
        Translational
    }
}
