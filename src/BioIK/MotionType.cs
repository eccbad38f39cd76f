/*
 * Two motion modes, Instantaneous (0) and Realistic (1).
 */
namespace BioIK
{
    public enum MotionType
    {
        Instantaneous,
        Realistic
    }
}
