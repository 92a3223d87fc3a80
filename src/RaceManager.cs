using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RaceManager : MonoBehaviour {

    public string mInRaceUiGoTag;
    public string mRaceHudGoName;
    public string mLeaderboardGoName;

    public LapManager mLapManager;
    public EffectInstanceManager mOnRaceFinishedFireworks;
    public AudioManager mAudioManager;

    public bool mDebug;

    public float mRaceStartInSecs = 4;

    private LeaderboardPostRace mLeaderboard;
    private RaceHudManager mRaceHudManager;
    private GameObject mInRaceUiGo;

    private int mCurrentPosition;

    private bool mRaceStarted;
    private bool mRaceFinished;

    //Arrays length = total number of planes in this race
    private float[] mPlanesDistanceTraveled;
    private int[] mPlanesIndexSortedBasedOnDistance;

    void Start()
    {
        AcquireComponents();
        NewRace();
        
        // Sized once at start, so planes added to PlaneManager later fall outside these arrays.
        mPlanesDistanceTraveled = new float[PlaneManager.Instance.PlaneCount];
        mPlanesIndexSortedBasedOnDistance = new int[PlaneManager.Instance.PlaneCount];

        mRaceHudManager.SetTotalPositions(PlaneManager.Instance.PlaneCount);
        mRaceHudManager.SetTotalLaps(mLapManager.mLapsTotal);
    }

    void AcquireComponents()
    {
        mInRaceUiGo = GameObject.FindGameObjectWithTag(mInRaceUiGoTag);
        mRaceHudManager = Helpers.FindComponent<RaceHudManager>(mRaceHudGoName, mInRaceUiGo.transform, true);
        mLeaderboard = Helpers.FindComponent<LeaderboardPostRace>(mLeaderboardGoName, mInRaceUiGo.transform, true);
    }

    public void NewRace()
    {
        //Start race after list
        ActivatePlanes(false);
        
        mLapManager.OnCompleteListener = OnEndRaceListener;
        mLapManager.OnLapChangedListener = OnLapChangedListener;
        mLapManager.OnFinalLapListener = OnFinalLapListener;

        // Without a HUD manager the start listener is never set, so the race never starts here.
        if (mRaceHudManager)
        {
            mRaceHudManager.OnRaceStartedListener = OnRaceStartedListener;
        }
    }

    void Update()
    {
        if (mRaceStarted && !mRaceFinished)
        {
            UpdatePlanesPosition();

            mRaceHudManager.SetCurrentLapTime(mLapManager.CurrentLapTime );
            mRaceHudManager.SetTotalTime(mLapManager.TotalTime);
        }
    }

    #region Listeners

    public void OnRaceStartedListener()
    {
        Debug.Log("GO!");
        mRaceStarted = true;

        ActivatePlanes(true);
    }

    //This picks up the lap change event from the lap manager and sets the value to the race hud

    void OnLapChangedListener(int lap)
    {
        if (mRaceHudManager)
        {
            mRaceHudManager.SetCurrentLap(lap);
        }
    }

    //This picks up the final lap event from the lap manager and calls the hud to show a message

    void OnFinalLapListener()
    {
        if (mRaceHudManager)
        {
            mRaceHudManager.ShowFinalLapMessage();
        }
    }

    //This method gets called once all planes have finished the race
    //The player plane is handed over to the AI controller

    void OnEndRaceListener()
    {
        Debug.Log("Race finished!");
        mRaceFinished = true;
        
        mRaceHudManager.gameObject.SetActive(false);

        // Hands the player plane over to the AI, so it keeps flying after the finish. This needs
        // an AIPlaneController on it.
        PlaneController playerPlane = PlaneManager.Instance.Player;
        if (playerPlane)
        {
            playerPlane.GetComponent<PlayerPlaneController>().enabled = false;
            playerPlane.GetComponent<AIPlaneController>().enabled = true;
        }

        // Started by name as a string, so renaming RaceEnded breaks this silently.
        StartCoroutine("RaceEnded");
    }
    #endregion

    IEnumerator RaceEnded()
    {
        //Log stat
        UnityEngine.Analytics.Analytics.CustomEvent("raceEnd", null);

        //Stop music
        BackgroundMusicController.Instance.Stop();

        //Emit particles on win
        if (PlaneManager.Instance)
        {
            // The position is the last one computed during the race, because updates stop once
            // mRaceFinished is set.
            if (mCurrentPosition == 1)
            {
                PlaneManager.Instance.Player.EffectManager.Emit("FireWorks", true);
                mAudioManager.Play("SuccessMusic", false);
            }
            else
            {
                mAudioManager.Play("ConsolationMusic", false);
            }
        }

        //Fireworks on the stand
        if (mOnRaceFinishedFireworks)
        {
            mOnRaceFinishedFireworks.Activate(true);
        }

        // Lap times come from the lap manager, but the position is this script's own ranking.
        yield return StartCoroutine(UpdateAndEnableLeaderboard());
    }

    //Update the leaderboard with race results

    IEnumerator UpdateAndEnableLeaderboard()
    {
        mLeaderboard.gameObject.SetActive(true);

        PlaneController player = PlaneManager.Instance.Player;
        if (player)
        {
            float bestLapTime;
            mLapManager.GetPlaneBestLapTime(player.PlaneId, out bestLapTime);

            float totalTime;
            mLapManager.GetPlaneTotalTime(player.PlaneId, out totalTime);

            yield return StartCoroutine(mLeaderboard.SetResults(mCurrentPosition, bestLapTime, totalTime));
        }

        yield return 1;
    }

    void ActivatePlanes(bool activate)
    {
        for (int i = 0; i < PlaneManager.Instance.PlaneCount; ++i)
        {
            PlaneController pc = null;

            //Get plane
            PlaneManager.Instance.GetPlaneAtIndex(i, out pc);

            // The return value is ignored. This relies on indices below PlaneCount always being
            // valid.
            pc.enabled = activate;
        }
    }

    void UpdatePlanesPosition()
    {
        //Populate mPlanesDistanceTravelled array with a progress float 
        //Progress is calculated with current lap * path_length + current distance traveled (a value from the path navigation script that should change every update)
        //Its a straight line distance, it doesn't take changes in elevation into consideration
        //But we are just comparing the progress variable between the racers so we can see which ones are ahead/leading the race
        for (int i = 0; i < PlaneManager.Instance.PlaneCount; ++i)
        {
            // Resets the index order every frame, for every plane, so the sort starts again from
            // plane order.
            mPlanesIndexSortedBasedOnDistance[i] = i;

            PlaneController pc = null;

            if (!PlaneManager.Instance.GetPlaneAtIndex(i, out pc))
            {
                continue;
            }

            PathNavigator pathNavigator = pc.GetComponent<PathNavigator>();

            int currentLap;

            //Get current lap
            //Calculate distance from start
            if (pathNavigator != null && mLapManager.GetCurrentLap(pc.PlaneId, out currentLap))
            {

                // Example: lap 2 on a path of 1000 with 300 traveled gives 2300. Lap -1 gives 0.
                float dist = (currentLap > -1) ? (currentLap * pathNavigator.PathLength) + pathNavigator.DistanceTraveled : 0;

                // Progress only ever increases, and jumps of half a lap or more are rejected. This
                // stops the wrap at the lap boundary, or a lost path lock, from moving the
                // ranking.
                mPlanesDistanceTraveled[i] = dist > mPlanesDistanceTraveled[i] && dist - mPlanesDistanceTraveled[i] < (pathNavigator.PathLength * 0.5f) ? dist : ( mPlanesDistanceTraveled[i] );

                if (mDebug)
                {
                    Debug.LogError("Plane:" + pc.name + " traveled: " + mPlanesDistanceTraveled[i]);
                }
            }
        }

        //Swap order based on distance
        //Bubble sort is not super duper efficient but our array will only have a dozen elements in it
        for (int i = 0; i < PlaneManager.Instance.PlaneCount; ++i)
        {
            // Sorts in descending order of distance. Ties keep their current order, since the swap
            // uses a strict less-than.
            for (int j = 0; j < PlaneManager.Instance.PlaneCount - 1; ++j)
            {
                int p = mPlanesIndexSortedBasedOnDistance[j];
                int n = mPlanesIndexSortedBasedOnDistance[j + 1];

                if (mPlanesDistanceTraveled[p] < mPlanesDistanceTraveled[n])
                {
                    int index = mPlanesIndexSortedBasedOnDistance[j];
                    mPlanesIndexSortedBasedOnDistance[j] = mPlanesIndexSortedBasedOnDistance[j + 1];
                    mPlanesIndexSortedBasedOnDistance[j + 1] = index;
                }
            }
        }

        //Get current position for the player plane and update the hud
        for (int i = 0; i < PlaneManager.Instance.PlaneCount; ++i)
        {
            PlaneController pc = null;
            
            //Planes
            int planeIndex = mPlanesIndexSortedBasedOnDistance[i];

            if (PlaneManager.Instance.GetPlaneAtIndex(planeIndex, out pc))
            {
                if (pc.CompareTag("Player"))
                {
                    // Positions are 1-based. 1 means leading.
                    mCurrentPosition = i + 1;
                    mRaceHudManager.SetCurrentPosition(mCurrentPosition);
                }

                if (mDebug)
                {
                    Debug.LogError("Plane:" + pc.name + " Position : " + i + " Traveled: " + mPlanesDistanceTraveled[planeIndex]);
                }
            }
        }
    }

}
