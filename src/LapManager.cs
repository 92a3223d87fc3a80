/*
 * Finish-line trigger that keeps one LapInfoManager per plane id, created the first time that
 * plane crosses. The first crossing starts lap 0. Later crossings complete a lap only when every
 * checkpoint is flagged for that plane, and those flags are then cleared. For the collider tagged
 * "Player" it also switches the start, lap and finish markers, fires the lap listeners, drives the
 * player timers and plays sounds. Update adds time to those timers once the race has started, and
 * after the finish it invokes the completion listener once and disables itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class LapManager : MonoBehaviour
{
    private enum eLapMarkerType
    {
        kRaceStart,
        kRaceLap,
        kRaceFinish
    }

    public delegate void OnCompleteCallback();
    /// <summary>
    /// Invoked a single time from Update after the player's last lap, because Update then disables
    /// this component.
    /// </summary>
    public OnCompleteCallback OnCompleteListener;

    public delegate void OnLapChangedCallback(int lap);
    /// <summary>
    /// Receives the player's 1-based displayed lap: 0 from Initialize, then LapCounter + 1 after
    /// each valid crossing.
    /// </summary>
    public OnLapChangedCallback OnLapChangedListener;

    public delegate void OnFinalLapCallback();
    public OnFinalLapCallback OnFinalLapListener;

    public int mLapsTotal = 3;
    public LapCheckPoint[] mLapCheckPoints;

    public GameObject mRaceStartMarkerGo;
    public GameObject mRaceLapMarkerGo;
    public GameObject mRaceFinishMarkerGo;

    public AudioManager mAudioManager;

    private static string mLapFinishSoundName = "LapFinish3";
    private static string mRaceFinishSoundName = "RaceFinish1";

    /// <summary>
    /// The player's displayed lap, not a per-plane value; the per-plane counts live in the
    /// LapInfoManager records.
    /// </summary>
    private int mCurrentLap;

    /// <summary>
    /// Player-only timers built from summed Time.deltaTime, separate from the per-plane Time.time
    /// stamps kept in LapInfo.
    /// </summary>
    private float mLapTime;
    private float mTotalTime;

    public float CurrentLapTime { get { return mLapTime; } }
    public float TotalTime { get { return mTotalTime; } }

    public bool mDebug;

    private bool mStarted = false;
    private bool mFinished = false;

    /// <summary>
    /// Cleared on each enable, so every plane starts again from the -1 "not entered" state.
    /// </summary>
    private Dictionary<int, LapInfoManager> mPlaneLapInfoDictionary = new Dictionary<int, LapInfoManager>();

    void OnEnable()
    {
        mPlaneLapInfoDictionary.Clear();
    }

    void Start()
    {
        Initialize();
    }

    void Update()
    {
        if (mFinished)
        {
            if (OnCompleteListener != null)
                OnCompleteListener.Invoke();

            // Disabling stops further Update calls and makes OnTriggerEnter ignore crossings.
            enabled = false;
        }
        else if (mStarted)
        {
            mTotalTime += Time.deltaTime;
            mLapTime += Time.deltaTime;
        }
    }

    /// <summary>
    /// Initialize
    /// </summary>
    private void Initialize()
    {
        SetCurrentLap(0);
        SetLapMarker(eLapMarkerType.kRaceStart);
    }

    /// <summary>
    /// Returns false and 0 for a plane that has not crossed yet; otherwise returns its count of
    /// completed laps.
    /// </summary>
    public bool GetCurrentLap(int planeId, out int currentLap)
    {
        currentLap = 0;

        LapInfoManager planeLapInfoManager = null;
        
        if (mPlaneLapInfoDictionary.TryGetValue(planeId, out planeLapInfoManager))
        {
            currentLap = planeLapInfoManager.LapCounter;
            return true;
        }

        return false;

    }

    public bool GetPlaneBestLapTime(int planeId, out float bestLapTime)
    {
        bestLapTime = 0;

        LapInfoManager planeLapInfoManager = null;

        if (mPlaneLapInfoDictionary.TryGetValue(planeId, out planeLapInfoManager))
        {
            bestLapTime = planeLapInfoManager.BestLapTime;
            return true;
        }

        return false;
    }

    public bool GetPlaneTotalTime(int planeId, out float totalTime)
    {
        totalTime = 0;

        LapInfoManager planeLapInfoManager = null;

        if (mPlaneLapInfoDictionary.TryGetValue(planeId, out planeLapInfoManager))
        {
            totalTime = planeLapInfoManager.TotalTime;
            return true;
        }

        return false;
    }

    void OnTriggerEnter(Collider collider)
    {
        // Unity still sends trigger messages to disabled behaviours, so this check is what stops
        // lap processing after the finish.
        if (!enabled)
            return;

        ProcessCollision(collider);
    }

    /// <summary>
    /// Example with 4 checkpoints: if all 4 are flagged for the plane, they are all cleared and
    /// true is returned; with 3 of 4, nothing is cleared and false is returned. An empty array
    /// gives 0 == 0, so it always returns true.
    /// </summary>
    private bool AreAllCheckpointsActivated(int planeId)
    {
        int count = 0;

        for (int i = 0; i < mLapCheckPoints.Length; ++i)
        {
            if (mLapCheckPoints[i].CheckTriggeredFlag(planeId))
                ++count;
        }

        if (count == mLapCheckPoints.Length)
        {
            for (int i = 0; i < mLapCheckPoints.Length; ++i)
            {
                mLapCheckPoints[i].ResetTriggerFlag(planeId);
            }

            return true;
        }

        return false;
    }

    private LapInfoManager CreateLapInfoManagerForPlane(int planeId)
    {
        LapInfoManager planeLapInfoManager = new LapInfoManager(mLapsTotal);
        // -1 marks a plane that is known but has not entered the race; ProcessCollision raises it
        // to 0 on this same crossing.
        planeLapInfoManager.LapCounter = -1;

        mPlaneLapInfoDictionary.Add(planeId, planeLapInfoManager);

        return planeLapInfoManager;
    }

    private LapInfoManager GetLapInfoManagerForPlane(int planeId)
    {
        LapInfoManager planeLapInfoManager = null;

        if (!mPlaneLapInfoDictionary.TryGetValue(planeId, out planeLapInfoManager))
        {
            planeLapInfoManager = CreateLapInfoManagerForPlane(planeId);
        }

        return planeLapInfoManager;
    }

    private void ProcessCollision(Collider collider)
    {
        PlaneController planeController = collider.GetComponent<PlaneController>();

        if (!planeController)
            return;

        LapInfoManager planeLapInfoManager = GetLapInfoManagerForPlane(planeController.PlaneId);

        if(planeLapInfoManager == null)
        {
            Debug.LogError("Lap Info Manager is null for plane: " + planeController.name + "!");
            return;
        }

        // Once all laps are done, further crossings by that plane are ignored.
        if (planeLapInfoManager.LapCounter == mLapsTotal)
            return;

        bool bIsValid = true;

        // The first crossing starts lap 0 without checking checkpoints.
        if (planeLapInfoManager.LapCounter == -1)
        {
            //enter the race.
            planeLapInfoManager.LapCounter++;
            planeLapInfoManager.SetLapStartTime(planeLapInfoManager.LapCounter, Time.time);
        }
        else if (planeLapInfoManager.LapCounter < mLapsTotal
            && AreAllCheckpointsActivated(planeController.PlaneId))
        {
            planeLapInfoManager.SetLapEndTime(planeLapInfoManager.LapCounter, Time.time);
            planeLapInfoManager.LapCounter++;

            if (planeLapInfoManager.LapCounter < mLapsTotal)
                planeLapInfoManager.SetLapStartTime(planeLapInfoManager.LapCounter, Time.time);
        }
        else
        {
            // A crossing without every checkpoint flagged changes nothing and is not reported for
            // the player.
            bIsValid = false;
        }

        // Only the "Player" collider drives markers, listeners, timers and sounds; other planes
        // only update their records.
        if (bIsValid && collider.CompareTag("Player"))
        {
            if (planeLapInfoManager.LapCounter == mLapsTotal)
            {
                mFinished = true;

                mAudioManager.Play(mRaceFinishSoundName, false);
            }
            else
            {
                // With 3 laps, counters 0 and 1 give 1 < 3 and 2 < 3, which show the lap marker;
                // counter 2 gives 3 < 3, which is false, so the finish marker shows for the last
                // lap.
                if (planeLapInfoManager.LapCounter + 1 < mLapsTotal)
                    SetLapMarker(eLapMarkerType.kRaceLap);
                else
                    SetLapMarker(eLapMarkerType.kRaceFinish);

                SetCurrentLap(planeLapInfoManager.LapCounter + 1);

                // A counter above 0 means a lap was just completed, so the lap timer resets; 0 is
                // the first crossing, which only starts the timers.
                if (planeLapInfoManager.LapCounter > 0)
                {
                    mLapTime = 0;
                    mAudioManager.Play(mLapFinishSoundName, false);
                }
                else
                {
                    mStarted = true;
                }
            }
        }
    }

    private void SetCurrentLap(int lap)
    {
        mCurrentLap = lap;

        if (OnLapChangedListener != null)
            OnLapChangedListener.Invoke(lap);

        // Fires when the displayed lap reaches the total, for example on SetCurrentLap(3) with 3
        // laps, and never in a one-lap race.
        if (mCurrentLap == mLapsTotal && mLapsTotal > 1 && OnFinalLapListener != null)
        {
            OnFinalLapListener.Invoke();
        }
    }

    private void SetLapMarker(eLapMarkerType type)
    {
        // Each known type leaves exactly one of the three marker objects active.
        switch (type)
        {
            case eLapMarkerType.kRaceStart:
                mRaceStartMarkerGo.SetActive(true);
                mRaceLapMarkerGo.SetActive(false);
                mRaceFinishMarkerGo.SetActive(false);
                break;

            case eLapMarkerType.kRaceLap:
                mRaceStartMarkerGo.SetActive(false);
                mRaceLapMarkerGo.SetActive(true);
                mRaceFinishMarkerGo.SetActive(false);
                break;

            case eLapMarkerType.kRaceFinish:
                mRaceStartMarkerGo.SetActive(false);
                mRaceLapMarkerGo.SetActive(false);
                mRaceFinishMarkerGo.SetActive(true);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Holds one LapInfo per lap; LapCounter counts completed laps and limits the best and total
    /// calculations to those laps.
    /// </summary>
    public class LapInfoManager
    {
        public LapInfoManager(int numLaps)
        {
            mLapInfo = new LapInfo[numLaps];

            for (int i = 0; i < numLaps; ++i)
            {
                mLapInfo[i] = new LapInfo();
            }
        }

        LapInfo[] mLapInfo;

        private int mCurrentLap;

        public int LapCounter
        {
            get { return mCurrentLap; }
            set { mCurrentLap = value; }
        }

        public float BestLapTime
        {
            get
            {
                // Takes the minimum over completed laps 0 to LapCounter-1, or 0 before any; for
                // example, laps of 30 and 28 give 28.
                if (mCurrentLap <= 0)
                    return 0;

                float bestTime = mLapInfo[0].TotalTime;

                for (int i = 1; i < mCurrentLap; ++i)
                {
                    bestTime = bestTime > mLapInfo[i].TotalTime ? mLapInfo[i].TotalTime : bestTime;
                }

                return bestTime;
            }
        }

        public float TotalTime
        {
            get
            {
                // Sums the durations of completed laps only, so the lap in progress is left out.
                if (mCurrentLap <= 0)
                    return 0;

                float totalTime = 0;

                for (int i = 0; i < mCurrentLap; ++i)
                {
                    totalTime += mLapInfo[i].TotalTime;
                }

                return totalTime;
            }
        }

        public bool SetLapStartTime(int lapIndex, float time)
        {
            LapInfo lapInfo = null;

            if (!GetLapInfo(lapIndex, out lapInfo))
                return false;

            lapInfo.StartTime = time;

            return true;
        }

        public bool SetLapEndTime(int lapIndex, float time)
        {
            LapInfo lapInfo = null;

            if (!GetLapInfo(lapIndex, out lapInfo))
                return false;

            // The "lapEnd" analytics event is sent only for a valid index, because an invalid one
            // returns earlier.
            Analytics.CustomEvent("lapEnd", new Dictionary<string, object>
            {
                { "indx", lapIndex }
            });

            lapInfo.EndTime = time;

            return true;
        }

        private bool GetLapInfo(int index, out LapInfo lapInfo)
        {
            lapInfo = null;

            // An out-of-range index logs an error and returns false rather than throwing.
            if (index < 0 || index >= mLapInfo.Length)
            {
                Debug.LogError("Index out of bounds!");
                return false;
            }

            lapInfo = mLapInfo[index];

            return true;
        }
    }

    public class LapInfo
    {
        public LapInfo()
        {
            
        }

        private float mStartTime;
        private float mEndTime;

        public float StartTime
        {
            get { return mStartTime; }
            set { mStartTime = value; }
        }

        public float EndTime
        {
            get { return mEndTime; }
            set { mEndTime = value; }
        }

        /// <summary>
        /// A lap that was never stamped keeps both times at 0 and has a duration of 0.
        /// </summary>
        public float TotalTime { get { return mEndTime - mStartTime; } }
    }
} // LapManager
