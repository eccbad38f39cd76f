/// <summary>
/// Seven byte-sized statistic keys, numbered 0 (None) to 6 (PlayerLevel).
/// </summary>
public enum PlayFabStats : byte
{
	None,
	PlayerKills,
	PlayerDeaths,
	PlayerMatchWins,
	PlayerMatchLosses,
	PlayerXP,
	PlayerLevel
}
