namespace Landfall.Network
{
    /// <summary>
    /// A value type: MatchModeUIHandler keeps it in a static field and sets its fields in place,
    /// and GetMatchmakingSettings hands out a copy.
    /// </summary>
    public struct MatchmakingSettings
    {
        public GameMode GameMode;
        public MatchMode MatchMode;
        public bool FillUpSquad;
    }
}
