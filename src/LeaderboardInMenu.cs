/*
 * On each enable, fills the menu board rows for mTrackName from PlayerPrefs. It uses the names and
 * times stored by the post-race board and shows placeholders where nothing is stored.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class LeaderboardInMenu : Leaderboard
{
    public string mTrackName;
    public RaceEntry[] mRaceEntries = null;
    
    void OnEnable()
    {
        Initialize();
    }
    
    void Initialize()
    {
        InitLeaderboard();
    }	

    private void InitLeaderboard()
    {
        for (int i = 0; i < mRaceEntries.Length; ++i)
        {
            // Keys are track name, suffix and row index, so row 2 of track "A" reads
            // "ALeaderboardEntryName2"; unstored rows show dashes and 5999.99 s.
            string entryName = PlayerPrefs.GetString(mTrackName + Identifiers.EntryName + i, "----------");
            float entryTime = PlayerPrefs.GetFloat(mTrackName + Identifiers.EntryTime + i, 5999.99f);

            mRaceEntries[i].Initialize();
            mRaceEntries[i].SetName(entryName);
            mRaceEntries[i].SetTotalTime(entryTime);
        }
    }
}
