/*
 * Three drag modifiers, Position, Rotation and Scale, numbered 0 to 2.
 */
namespace NorneRix.PrefabBrush
{
    public enum PB_DragModType
    {
        Position,
        Rotation,
        Scale
    }
}
