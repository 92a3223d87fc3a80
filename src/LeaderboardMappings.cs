using UnityEngine;

static public class LeaderboardMappings
{
    public static string Track01 = "Track01";
    public static string Track01B = "Track01B";

    public static void Initialize()
    {
		#if UNITY_ANDROID
    	GooglePlayGames.PlayGamesPlatform.Instance.AddIdMapping(GetBestTimeLeaderboardName(Track01), GPGSIds.leaderboard_track01_best_time);
    	GooglePlayGames.PlayGamesPlatform.Instance.AddIdMapping(GetBestLapLeaderboardName(Track01), GPGSIds.cgtrack01_best_lap);
    	GooglePlayGames.PlayGamesPlatform.Instance.AddIdMapping(GetBestTimeLeaderboardName(Track01B), GPGSIds.leaderboard_track01b_best_time);
    	GooglePlayGames.PlayGamesPlatform.Instance.AddIdMapping(GetBestLapLeaderboardName(Track01B), GPGSIds.leaderboard_track01b_best_lap);
		#endif
    }

    public static string GetBestTimeLeaderboardName(string trackName)
    {
        return trackName + "_BestTime";
    }

    public static string GetBestLapLeaderboardName(string trackName)
    {
        return trackName + "_BestLap";
    }
}
