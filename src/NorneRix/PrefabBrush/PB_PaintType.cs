/*
 * Three paint types, Surface, Physics and Single, numbered 0 to 2.
 */
namespace NorneRix.PrefabBrush
{
    public enum PB_PaintType
    {
        Surface,
        Physics,
        Single
    }
}
