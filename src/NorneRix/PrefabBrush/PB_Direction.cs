/*
 * Six axis directions, numbered 0 (Up) to 5 (Backward) in declared order.
 */
namespace NorneRix.PrefabBrush
{
    public enum PB_Direction
    {
        Up,
        Down,
        Left,
        Right,
        Forward,
        Backward
    }
}
