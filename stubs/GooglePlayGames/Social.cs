// Sign-in stand-in for the Unity engine's Social API (UnityEngine.Social and UnityEngine.SocialPlatforms).
// Signed out; sign-in succeeds only when a test's own call allows it (StandIn.SignInSucceeds).
// Reported scores are kept in memory under the board's id and read back by PlayGamesPlatform.LoadScores.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface IScore
	{
		int rank { get; }
		string userID { get; }
		long value { get; }
	}

	public interface ILocalUser
	{
		bool authenticated { get; }
		string id { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ShowAchievementsUI();
	}
}

namespace UnityEngine
{
	public static class Social
	{
		private class LocalUser : ILocalUser
		{
			internal bool mAuthenticated;

			public bool authenticated { get { return mAuthenticated; } }

			/// <summary>
			/// The stub gives one fixed id, signed in or not, where Unity's comes from the active
			/// platform.
			/// </summary>
			public string id { get { return "LocalPlayer"; } }

			public void Authenticate(Action<bool> callback)
			{
				mAuthenticated = StandIn.mSignInSucceeds;
				StandIn.mSocialCalls.Add("Authenticate");
				if (callback != null) callback(mAuthenticated);
			}
		}

		private class Platform : ISocialPlatform
		{
			public ILocalUser localUser { get { return sLocalUser; } }

			public void ShowAchievementsUI()
			{
				if (sLocalUser.mAuthenticated) StandIn.mSocialCalls.Add("ShowAchievementsUI");
			}
		}

		private static readonly LocalUser sLocalUser = new LocalUser();
		private static readonly Platform sPlatform = new Platform();

		// Each leaderboard keeps the best (lowest) score each user reported.
		internal static readonly Dictionary<string, Dictionary<string, long>> mScores = new Dictionary<string, Dictionary<string, long>>();

		public static ISocialPlatform Active { get { return sPlatform; } }

		public static ILocalUser localUser { get { return sLocalUser; } }

		public static void ShowAchievementsUI() { sPlatform.ShowAchievementsUI(); }

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			StandIn.mSocialCalls.Add("ReportScore " + board + " " + score);
			string id = GooglePlayGames.PlayGamesPlatform.BoardId(board);
			// Unity hands the score to the active platform. This stub succeeds only when signed in
			// with a known board, and keeps each user's lowest score in memory.
			bool ok = sLocalUser.mAuthenticated && id != null;
			if (ok)
			{
				Dictionary<string, long> scores;
				if (!mScores.TryGetValue(id, out scores)) mScores[id] = scores = new Dictionary<string, long>();
				long best;
				if (!scores.TryGetValue(sLocalUser.id, out best) || score < best) scores[sLocalUser.id] = score;
			}
			if (callback != null) callback(ok);
		}

		internal static void SignOut() { sLocalUser.mAuthenticated = false; }

		internal static void Reset()
		{
			sLocalUser.mAuthenticated = false;
			mScores.Clear();
			GooglePlayGames.PlayGamesPlatform.mIdMappings.Clear();
		}
	}
}
