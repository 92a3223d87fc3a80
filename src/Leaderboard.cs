/*
 * Base for the leaderboard screens, holding the time formatter, the PlayerPrefs key suffixes and
 * three serializable groups of UILabels. Each group is configured in the Inspector with
 * TransformLocationInfo entries and resolves its labels in Initialize through
 * Helpers.FindComponent. After that, its setters write label text, and most of them skip a label
 * that was not found. Times are given in seconds and shown as minutes:seconds:hundredths.
 * Initialize must run before any setter, or every label stays null.
 */
using UnityEngine;


public abstract class Leaderboard : MonoBehaviour
{
    public static string ConvertTimeToFormattedString(float time)
    {
        // Negative times, such as the -1 used for empty rows, produce a single space instead of a
        // time.
        string formattedTime = " ";

        if (time >= 0)
        {
            // The last field is hundredths, truncated like the others: 83.456 gives "01:23:45".
            int hundredths = (int)(time * 100.0f) % 100;
            int seconds = (int)(time % 60);
            // Minutes do not wrap at 60, so 3600 s shows as "60:00:00".
            int minutes = (int)(time / 60);

            formattedTime = minutes.ToString("00") + ":" + seconds.ToString("00") + ":" + hundredths.ToString("00");
        }
            
        return formattedTime; 
    }

    /// <summary>
    /// Subclasses prefix these with a track name, and the entry keys also get a row index appended.
    /// </summary>
    public static class Identifiers
    {
        /// <summary>
        /// key names for local storage
        /// </summary>
        public static string RecordBestTotalTime = "LeaderboardRecordBestTotalTime";
        public static string RecordBestLapTime = "LeaderboardRecordBestLapTime";
        public static string EntryName = "LeaderboardEntryName";
        public static string EntryTime = "LeaderboardEntryTime";
    };

    /// <summary>
    /// One leaderboard row with rank, name and total-time labels. The name and time are also stored
    /// so they can be read back through the properties.
    /// </summary>
    [System.Serializable]
    public class RaceEntry
    {
        public Helpers.TransformLocationInfo mUiRankGoLocation;
        public Helpers.TransformLocationInfo mUiNameGoLocation;
        public Helpers.TransformLocationInfo mUiTotalTimeGoLocation;
    
        UILabel mUiRank;
        UILabel mUiName;
        UILabel mUiTotalTime;
    
        string mName;
        string mRank;
        float mTotalTime;
    
        /// <summary>
        /// Label lookups happen here, not at deserialization, because the referenced objects live
        /// in the scene.
        /// </summary>
        public void Initialize()
        {
            AcquireComponents();
        }
    
        void AcquireComponents()
        {
            mUiRank = Helpers.FindComponent<UILabel>(mUiRankGoLocation, true);
            mUiName = Helpers.FindComponent<UILabel>(mUiNameGoLocation, true);
            mUiTotalTime = Helpers.FindComponent<UILabel>(mUiTotalTimeGoLocation, true);
    
        }
    
        public string Name
        {
            get { return mName; }
        }
        public float TotalTime
        {
            get { return mTotalTime; }
        }
    
        public void SetRank(string rank)
        {
            mRank = rank;
            if (mUiRank)
                mUiRank.text = string.Empty + mRank;
        }
    
        public void SetName(string name)
        {
            mName = name;
            if (mUiName)
                mUiName.text = mName;
        }
    
        public void SetTotalTime(float totalTime)
        {
            mTotalTime = totalTime;
            if (mUiTotalTime)
                mUiTotalTime.text = Leaderboard.ConvertTimeToFormattedString(mTotalTime);
        }

        public void SetEnabled(bool bEnabled)
        {
            // Shows or hides the row by toggling the rank label's parent, so the rank label must
            // have been found in Initialize.
            mUiRank.gameObject.transform.parent.gameObject.SetActive(bEnabled);
        }
    }

    /// <summary>
    /// Best lap and best total labels. Their tweens are disabled at Initialize and enabled again
    /// whenever a value is set.
    /// </summary>
    [System.Serializable]
    public class Record
    {
        public Helpers.TransformLocationInfo mUiBestLapGoLocation;
        public Helpers.TransformLocationInfo mUiBestTotalTimeGoLocation;
    
        UILabel mUiBestLap;
        UILabel mUiBestTotalTime;
    
        public void Initialize()
        {
            AcquireComponents();
            DisableTweeners(mUiBestLap.gameObject);
            DisableTweeners(mUiBestTotalTime.gameObject);
        }
    
        void AcquireComponents()
        {
            mUiBestLap = Helpers.FindComponent<UILabel>(mUiBestLapGoLocation, true);
            mUiBestTotalTime = Helpers.FindComponent<UILabel>(mUiBestTotalTimeGoLocation, true);
        }

        /// <summary>
        /// GetComponents searches only this object, not its children.
        /// </summary>
        void DisableTweeners(GameObject go)
        {
            UITweener[] tweens = go.GetComponents<UITweener>();
            for (int i = 0; i < tweens.Length; ++i)
                tweens[i].enabled = false;
        }

        void EnableTweeners(GameObject go)
        {
            UITweener[] tweens = go.GetComponents<UITweener>();
            for (int i = 0; i < tweens.Length; ++i)
                tweens[i].enabled = true;
        }
    
        public void SetBestLap(float lapTime)
        {
            if (mUiBestLap)
            {
                mUiBestLap.text = Leaderboard.ConvertTimeToFormattedString(lapTime);
                EnableTweeners(mUiBestLap.gameObject);
            }
        }
    
        public void SetBestTotalTime(float totalTime)
        {
            if (mUiBestTotalTime)
            {
                mUiBestTotalTime.text = Leaderboard.ConvertTimeToFormattedString(totalTime);
                EnableTweeners(mUiBestTotalTime.gameObject);
            }
        }
    }

    /// <summary>
    /// Shows this race's finishing position, best lap and total time.
    /// </summary>
    [System.Serializable]
    public class Results
    {
        public Helpers.TransformLocationInfo mUiPositionGoLocation;
        public Helpers.TransformLocationInfo mUiBestLapGoLocation;
        public Helpers.TransformLocationInfo mUiTotalTimeGoLocation;
    
        UILabel mUiPosition;
        UILabel mUiBestLap;
        UILabel mUiTotalTime;
    
        public void Initialize()
        {
            AcquireComponents();
        }
    
        void AcquireComponents()
        {
            mUiPosition = Helpers.FindComponent<UILabel>(mUiPositionGoLocation, true);
            mUiBestLap = Helpers.FindComponent<UILabel>(mUiBestLapGoLocation, true);
            mUiTotalTime = Helpers.FindComponent<UILabel>(mUiTotalTimeGoLocation, true);
        }
    
        public void SetPosition(int position)
        {
            if (mUiPosition)
                mUiPosition.text = position.ToString();
        }
    
        public void SetBestLap(float lapTime)
        {
            if (mUiBestLap)
                mUiBestLap.text = Leaderboard.ConvertTimeToFormattedString(lapTime);
        }
    
        public void SetTotalTime(float totalTime)
        {
    
            if (mUiTotalTime)
                mUiTotalTime.text = Leaderboard.ConvertTimeToFormattedString(totalTime);
        }
    }
}
