// Sign-in stand-in for the Google Play Games resource ids the game names; the values are placeholders.
public static class GPGSIds
{
	public const string leaderboard_track01_best_time = "leaderboard_track01_best_time";
	public const string cgtrack01_best_lap = "cgtrack01_best_lap";
	public const string leaderboard_track01b_best_time = "leaderboard_track01b_best_time";
	public const string leaderboard_track01b_best_lap = "leaderboard_track01b_best_lap";
}
