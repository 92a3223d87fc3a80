/*
 * Fills the results screen after a race, along with its record and top-rows boards. SetResults
 * writes this race's numbers, then takes one of two paths. When signed in, it reports both times
 * to the social platform, and the submit callbacks load the player's scores and the top scores
 * back into the board. Otherwise, it keeps local bests in PlayerPrefs. Scores travel as whole
 * milliseconds and are shown in seconds, and rows loaded from the platform are also stored for the
 * menu's board.
 */
using System.Collections;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

public class LeaderboardPostRace : Leaderboard
{
    public Record mRecord = null;
    public Results mResults = null;
    public RaceEntry[] mRaceEntries = null;
    public RaceEntry mRankOut = null;
    /// <summary>
    /// Assigned only in the signed-in branch of SetResults, before scores are reported; the load
    /// callbacks use it for leaderboard names and PlayerPrefs keys.
    /// </summary>
    string mTrackName;

    void Awake()
    {
        // LeaderboardMappings is initialized once here, before any submit callback asks it for
        // leaderboard names.
        LeaderboardMappings.Initialize();
    }

    void OnEnable()
    {
        Initialize();
    }

    void Initialize()
    {
        InitLeaderboard();
    }

    /// <summary>
    /// Each enable blanks every row and hides the rank-out row, so the previous race's scores
    /// disappear until new ones load.
    /// </summary>
    void InitLeaderboard()
    {
        mRecord.Initialize();
        mResults.Initialize();

        for (int i = 0; i < mRaceEntries.Length; ++i)
        {
            mRaceEntries[i].Initialize();
            SetRaceEntry(i, null);
        }

        mRankOut.Initialize();
        SetRankOut(false, null);
    }

    /// <summary>
    /// The rank-out row shows the player's own entry; score must be non-null whenever bEnabled is
    /// true.
    /// </summary>
    void SetRankOut(bool bEnabled, IScore score)
    {
        mRankOut.SetEnabled(bEnabled);

        if ( bEnabled )
        {
            mRankOut.SetRank ( string.Empty + score.rank );
            mRankOut.SetName ( score.userID ); 
            mRankOut.SetTotalTime ( score.value / 1000.0f ); 
        }
    }

    void SetRaceEntry(int index, IScore score)
    {
        // The platform may return more scores than there are rows; the extras are ignored.
        if (index >= mRaceEntries.Length)
            return;

        if (null == score)
        {
            mRaceEntries[index].SetRank(string.Empty);
            mRaceEntries[index].SetName(string.Empty);
            // -1 makes the formatter render the time label as a single space.
            mRaceEntries[index].SetTotalTime(-1);
        }
        else
        {
            mRaceEntries[index].SetRank(string.Empty + score.rank);
            mRaceEntries[index].SetName(score.userID);
            // Score values are milliseconds: 83456 becomes 83.456 s and is shown as "01:23:45".
            mRaceEntries[index].SetTotalTime(score.value / 1000.0f);
        }
    }

    void SetRecordEntry(long bestLapTime, long recordBestTime)
    {
        mRecord.SetBestLap(bestLapTime / 1000.0f);
        mRecord.SetBestTotalTime(recordBestTime / 1000.0f);
    }

    public void OnBestLapTimeForPlayerLoaded(LeaderboardScoreData lsd)
    {
        // Each callback ignores failed or empty responses and leaves the blank rows from
        // InitLeaderboard in place.
        if (null != lsd && lsd.Status == ResponseStatus.Success && null != lsd.PlayerScore)
        {
            mRecord.SetBestLap(lsd.PlayerScore.value / 1000.0f);
        }
    }

    public void OnBestTimesOverallLoaded(LeaderboardScoreData lsd)
    {
        if (null != lsd && lsd.Status == ResponseStatus.Success && null != lsd.Scores)
        {
            for (int i = 0; i < lsd.Scores.Length; ++i)
            {
                SetRaceEntry(i, lsd.Scores[i]);
                // Each row shown is kept for the menu's board of this track.
                if (i < mRaceEntries.Length)
                {
                    PlayerPrefs.SetString(mTrackName + Identifiers.EntryName + i, lsd.Scores[i].userID);
                    PlayerPrefs.SetFloat(mTrackName + Identifiers.EntryTime + i, lsd.Scores[i].value / 1000.0f);
                }
            }
        }
    }

    public void OnBestTimesForPlayerLoaded(LeaderboardScoreData lsd)
    {
        if (null != lsd && lsd.Status == ResponseStatus.Success && null != lsd.PlayerScore)
        {
            // A player ranked above 10 also gets the separate rank-out row.
            if ( lsd.PlayerScore.rank > 10 )
                SetRankOut(true, lsd.PlayerScore);
            mRecord.SetBestTotalTime(lsd.PlayerScore.value / 1000.0f);
        }
    }


    public void OnBestTimeSubmit(bool result)
    {
        // Runs after submission whatever the result, loading one player-centred all-time score,
        // then the top scores for the board's rows.
        string bestTimeLeaderboard = LeaderboardMappings.GetBestTimeLeaderboardName(mTrackName);
        PlayGamesPlatform.Instance.LoadScores(
            bestTimeLeaderboard,
            LeaderboardStart.PlayerCentered,
            1,
            LeaderboardCollection.Public,
            LeaderboardTimeSpan.AllTime,
            OnBestTimesForPlayerLoaded);            
        // Requests as many top scores as there are rows.
        PlayGamesPlatform.Instance.LoadScores(
            bestTimeLeaderboard,
            LeaderboardStart.TopScores,
            mRaceEntries.Length,
            LeaderboardCollection.Public,
            LeaderboardTimeSpan.AllTime,
            OnBestTimesOverallLoaded);
    }

    /// <summary>
    /// Loads only the player's own best lap into the record label, whatever the submit result.
    /// </summary>
    public void OnBestLapSubmit(bool result)
    {
        PlayGamesPlatform.Instance.LoadScores(
            LeaderboardMappings.GetBestLapLeaderboardName(mTrackName),
            LeaderboardStart.PlayerCentered,
            1,
            LeaderboardCollection.Public,
            LeaderboardTimeSpan.AllTime,
            OnBestLapTimeForPlayerLoaded);
    }

    /// <summary>
    /// Coroutine that does all its work in the first step and then yields once.
    /// </summary>
    public IEnumerator SetResults(int position, float bestLapTime, float totalTime)
    {
        mResults.SetPosition(position);
        mResults.SetBestLap(bestLapTime);
        mResults.SetTotalTime(totalTime);

        // Being signed in but having no Track.Instance takes the local branch, with an empty key
        // prefix.
        if (Social.localUser.authenticated && Track.Instance)
        {
            string trackName = mTrackName = Track.Instance.name;
            string bestTimeLeaderboard = LeaderboardMappings.GetBestTimeLeaderboardName(trackName);
            string bestLapLeaderboard = LeaderboardMappings.GetBestLapLeaderboardName(trackName);
            
            // Times are sent as truncated milliseconds: 83.4567 s becomes 83456.
            Social.ReportScore(
                (long)(totalTime * 1000f), 
                bestTimeLeaderboard,
                OnBestTimeSubmit);

            Social.ReportScore(
                (long)(bestLapTime * 1000f),
                bestLapLeaderboard,
                OnBestLapSubmit);
        }
        else
        {
            // Infinity as default means the first finished race always becomes the record. The keys
            // are prefixed with the track's name.
            string track = Track.Instance ? Track.Instance.name : string.Empty;
            // A record is replaced only when strictly beaten, so an equal time keeps the stored
            // one.
            float currentRecordTotalTime = PlayerPrefs.GetFloat(track + Identifiers.RecordBestTotalTime, float.PositiveInfinity);
            if (totalTime < currentRecordTotalTime)
            {
                PlayerPrefs.SetFloat(track + Identifiers.RecordBestTotalTime, totalTime);
                currentRecordTotalTime = totalTime;
            }

            float currentRecordBestLapTime = PlayerPrefs.GetFloat(track + Identifiers.RecordBestLapTime, float.PositiveInfinity);
            if (bestLapTime < currentRecordBestLapTime)
            {
                PlayerPrefs.SetFloat(track + Identifiers.RecordBestLapTime, bestLapTime);
                currentRecordBestLapTime = bestLapTime;
            }
            // Converted to milliseconds only because SetRecordEntry divides back; anything below a
            // millisecond is truncated.
            SetRecordEntry((long)(1000.0f * currentRecordBestLapTime), (long)(1000.0f * currentRecordTotalTime));
        }
        // The yielded value carries no meaning for the caller.
        yield return 1;
    }
}
