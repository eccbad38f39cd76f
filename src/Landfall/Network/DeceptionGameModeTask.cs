/*
 * An empty class with no fields or methods.
 */
namespace Landfall.Network
{
    public class DeceptionGameModeTask
    {

    }
}
