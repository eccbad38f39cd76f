using Landfall.TABG;
using Landfall.Network;

namespace Landfall.TABG
{
	public static class StartGameCommand
	{
        /// <summary>
        /// The reflection scan in AdminCommandHandler registers this public static method under
        /// "Start Game", with Parameter set to null.
        /// </summary>
        [AdminCommand("Start Game", null)]
		public static void Run(ServerClient world)
        {
        }
	}
}
