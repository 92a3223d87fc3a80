// Sign-in stand-in for Google Play Games: PlayGamesPlatform and its BasicApi types.
// Calls are recorded (StandIn.SocialCalls). A leaderboard name is mapped to its id through the AddIdMapping table;
// an id that is not one of GPGSIds' boards fails. LoadScores answers from the scores kept by Social.ReportScore,
// rank 1 being the lowest time. The UIs show nothing while signed out.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	public enum LeaderboardTimeSpan { Daily = 1, Weekly = 2, AllTime = 3 }

	public enum LeaderboardStart { TopScores = 1, PlayerCentered = 2 }

	public enum LeaderboardCollection { Public = 1, Social = 2 }

	public enum ResponseStatus { Success = 1, SuccessWithStale = 2, NotAuthorized = -3, InternalError = -2 }

	public class LeaderboardScoreData
	{
		public ResponseStatus Status { get; internal set; }
		public IScore PlayerScore { get; internal set; }
		public IScore[] Scores { get; internal set; }
	}
}

namespace GooglePlayGames
{
	public class PlayGamesScore : IScore
	{
		public int rank { get; internal set; }
		public string userID { get; internal set; }
		public long value { get; internal set; }
	}

	public class PlayGamesPlatform
	{
		private static readonly PlayGamesPlatform sInstance = new PlayGamesPlatform();
		internal static readonly Dictionary<string, string> mIdMappings = new Dictionary<string, string>();

		public static PlayGamesPlatform Instance { get { return sInstance; } }

		public static PlayGamesPlatform Activate()
		{
			StandIn.mSocialCalls.Add("Activate");
			return sInstance;
		}

		public void AddIdMapping(string fromId, string toId)
		{
			StandIn.mSocialCalls.Add("AddIdMapping " + fromId + " " + toId);
			mIdMappings[fromId] = toId;
		}

		// The board's id for a mapped name or an id; null when it is not one of GPGSIds' boards.
		internal static string BoardId(string leaderboardId)
		{
			string id;
			if (!mIdMappings.TryGetValue(leaderboardId, out id)) id = leaderboardId;
			return Array.Exists(typeof(GPGSIds).GetFields(), f => id == (string)f.GetValue(null)) ? id : null;
		}

		public void ShowLeaderboardUI(string leaderboardId, LeaderboardTimeSpan span, Action<UIStatus> callback)
		{
			string id = BoardId(leaderboardId);
			if (Social.localUser.authenticated && id != null) StandIn.mSocialCalls.Add("ShowLeaderboardUI " + id);
		}

		public void SignOut()
		{
			StandIn.mSocialCalls.Add("SignOut");
			Social.SignOut();
		}

		public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection, LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
		{
			StandIn.mSocialCalls.Add("LoadScores " + leaderboardId);
			string id = BoardId(leaderboardId);
			if (id == null)
			{
				callback(new LeaderboardScoreData { Status = ResponseStatus.InternalError });
				return;
			}
			var ranked = new List<PlayGamesScore>();
			Dictionary<string, long> kept;
			if (Social.mScores.TryGetValue(id, out kept))
				foreach (KeyValuePair<string, long> entry in kept) ranked.Add(new PlayGamesScore { userID = entry.Key, value = entry.Value });
			ranked.Sort((a, b) => a.value.CompareTo(b.value));
			for (int i = 0; i < ranked.Count; ++i) ranked[i].rank = i + 1;
			var data = new LeaderboardScoreData { Status = ResponseStatus.Success };
			data.PlayerScore = ranked.Find(s => s.userID == Social.localUser.id);
			data.Scores = ranked.GetRange(0, Math.Min(rowCount, ranked.Count)).ToArray();
			callback(data);
		}
	}

	public enum UIStatus { Valid = 1, InternalError = -2, NotAuthorized = -3, Timeout = -5 }
}
