/*
 * Base for a sensing component that periodically samples observed MonoBehaviours and its
 * surroundings, writes results into a KnowledgeData object, and raises named events to handlers.
 * Awake runs OnAwake, which caches the sibling PlaneController and AIController, registers events
 * through InitializeEvents, and starts a delayed Evaluate loop. Each tick runs both per-observable
 * sensors for every entry in the observable list, then the environment sensor and OnEvaluate.
 * Subclasses must assign Knowledge, because Pause, Resume, Reset and IsWaiting read it. Each event
 * holds a stack of handlers, and only the most recently added handler is called.
 */
using UnityEngine;
using System.Collections.Generic;
using Talvavan.BehaviorTree;
using System.Collections;


public abstract class PerceptionController : MonoBehaviour
{
    #region public delegates
    public delegate void PerceptionEventHandler();
    #endregion

    #region public fields
    public bool mDebug;
    /// <summary>
    /// Seconds Evaluate waits after each tick before the next one.
    /// </summary>
    public float mPerceptionUpdateInterval = 0.2f;
    #endregion

    #region public classes
    /// <summary>
    /// Handlers form a stack so that a new user can take over an event and later hand it back.
    /// Notify calls only the top handler, and removals must happen in reverse order of additions.
    /// </summary>
    public class PerceptionEvent
    {
        #region private fields
        private Stack<PerceptionEventHandler> mEventHandlerStack = new Stack<PerceptionEventHandler>();
        #endregion

        #region public methods
        public void Add(PerceptionEventHandler eventHandler)
        {
            // Only the top entry is compared. A handler already deeper in the stack is pushed
            // again without a log, and a duplicate on top is logged but still pushed.
            if (mEventHandlerStack.Count != 0)
            {
                PerceptionEventHandler topElement = mEventHandlerStack.Peek();
                if (eventHandler == topElement)
                {
                    Debug.LogError("Added event handler " + eventHandler.Target.ToString() + " already added!");
                }
            }
            mEventHandlerStack.Push(eventHandler);
        }

        public void Remove(PerceptionEventHandler eventHandler)
        {
            if (mEventHandlerStack.Count == 0)
            {
                Debug.LogError("Stack is empty!");
                Debug.Break();
                return;
            }
            PerceptionEventHandler topElement = mEventHandlerStack.Peek();
            // On a mismatch nothing is popped, and Debug.Break pauses the editor player.
            if (eventHandler != topElement)
            {
                Debug.LogError("Perception event handler addition and removal mismatch!" + eventHandler.Target.ToString() + " != " + topElement.Target.ToString());
                Debug.Break();
                return;
            }
            mEventHandlerStack.Pop();
        }

        public bool Notify()
        {
            // Returning false lets TriggerEvent tell whether any handler received the event.
            if (mEventHandlerStack.Count == 0)
            {
                return false;
            }
            PerceptionEventHandler topElement = mEventHandlerStack.Peek();
            topElement();
            return true;
        }
        #endregion
    }
    #endregion

    #region public abstract classes
    /// <summary>
    /// Holds per-observable entries in a dictionary keyed by id for lookup, and in a list for index
    /// order. AddObservableData keeps the two collections in step.
    /// </summary>
    public abstract class KnowledgeData
    {
        #region private fields
        private bool mPaused = false;
        private Dictionary<int, ObservableData> mObservableDataDictionary = new Dictionary<int, ObservableData>();
        private List<ObservableData> mObservableDataList = new List<ObservableData>();
        #endregion

        #region public properties
        public bool Paused
        {
            get
            {
                return mPaused;
            }
            set
            {
                mPaused = value;
            }
        }
        public int ObservableCount
        {
            get
            {
                return mObservableDataList.Count;
            }
        }
        #endregion

        #region public virtual methods
        public virtual void Reset()
        {
            mPaused = false;
        }
        #endregion

        #region public methods
        public void AddObservableData(int id, ObservableData data)
        {
            ObservableData removeData;
            // Re-adding the same instance under its id does nothing. A different instance replaces
            // the old one in both collections and moves to the end of the list: ids 1, 2, 3
            // followed by a new entry for 1 give list order 2, 3, 1.
            if (mObservableDataDictionary.TryGetValue(id, out removeData))
            {
                if (removeData == data)
                {
                    return;
                }
                mObservableDataDictionary.Remove(id);
                mObservableDataList.Remove(removeData);
            }
            mObservableDataDictionary.Add(id, data);
            mObservableDataList.Add(data);
        }

        public bool GetObservableDataAtIndex(int index, out ObservableData targetData)
        {
            targetData = null;
            // An index at or past the count logs an error and returns false with a null result.
            if (index >= mObservableDataList.Count)
            {
                Debug.LogError("Index out of range!");
                return false;
            }
            targetData = mObservableDataList[index];
            return true;
        }

        public bool GetObservableData(int id, out ObservableData targetData)
        {
            return mObservableDataDictionary.TryGetValue(id, out targetData);
        }
        #endregion

        #region public classes
        public class ObservableData
        {
        }
        #endregion
    }
    #endregion

    #region public static properties
    /// <summary>
    /// Names of the two events every controller registers in the base InitializeEvents.
    /// </summary>
    public static class EventIds
    {
        public const string PauseEvent = "PauseEvent";
        public const string ResumeEvent = "ResumeEvent";
    }
    #endregion

    #region public properties
    public Dictionary<string, BoolVariable> BoolVariablesDictionary
    {
        get
        {
            return mBoolVariablesDictionary;
        }
    }
    public Dictionary<string, PerceptionEvent> EventsDictionary
    {
        get
        {
            return mEventsDictionary;
        }
    }
    public KnowledgeData Knowledge
    {
        get
        {
            return mKnowledge;
        }
        protected set
        {
            mKnowledge = value;
        }
    }
    public PlaneController PlaneController
    {
        get
        {
            return mPlaneController;
        }
        protected set
        {
            mPlaneController = value;
        }
    }
    protected List<MonoBehaviour> ObservableList
    {
        get
        {
            return mObservableList;
        }
    }
    #endregion

    #region private fields
    List<MonoBehaviour> mObservableList = new List<MonoBehaviour>();
    Dictionary<string, BoolVariable> mBoolVariablesDictionary = new Dictionary<string, BoolVariable>();
    Dictionary<string, PerceptionEvent> mEventsDictionary = new Dictionary<string, PerceptionEvent>();
    KnowledgeData mKnowledge;
    PlaneController mPlaneController;
    /// <summary>
    /// Stays false until OnAwake has finished, so OnEnable does nothing during the first Awake and
    /// OnEnable pass.
    /// </summary>
    bool mInitialized;
    /// <summary>
    /// Evaluate checks this component's enabled flag on every tick to decide whether to keep
    /// running.
    /// </summary>
    AIController mAIController;
    #endregion

    // Use this for initialization
    void Awake()
    {
        OnAwake();
        // Set after OnAwake; the first OnEnable, which Unity runs right after Awake, then restarts
        // the evaluation loop that OnAwake started, so only one runs.
        mInitialized = true;
    }
    #region protected virtual methods
    protected virtual void OnDrawGizmosSelected()
    {
    }
    /// <summary>
    /// Overrides should call this base version. Pause and Resume index these two ids directly and
    /// throw KeyNotFoundException if they were never registered.
    /// </summary>
    protected virtual void InitializeEvents()
    {
        RegisterEvent(EventIds.PauseEvent);
        RegisterEvent(EventIds.ResumeEvent);
    }

    protected void RegisterEvent(string eventId)
    {
        // Registering an id a second time keeps the existing event and its handler stack.
        if (!mEventsDictionary.ContainsKey(eventId))
        {
            mEventsDictionary[eventId] = new PerceptionEvent();
        }
    }
    #endregion

    #region private methods
    void OnEnable()
    {
        if (mInitialized)
        {
            // Stops by name the delayed start and the loop, both started by name, so one
            // evaluation loop runs after each enable.
            StopCoroutine("EvaluateDelayed");
            StopCoroutine("Evaluate");
            StartCoroutine("EvaluateDelayed", Random.Range(0.0f, 1.0f));
        }
    }

    /// <summary>
    /// Both coroutines are stopped by name because they were started by name.
    /// </summary>
    void OnDisable()
    {
        StopCoroutine("Evaluate");
        StopCoroutine("EvaluateDelayed");
    }
    #endregion

    #region public methods
    /// <summary>
    /// Evaluation stops first. Then the knowledge is marked paused and the top pause handler, if
    /// any, is called.
    /// </summary>
    public void Pause()
    {
        OnDisable();
        mKnowledge.Paused = true;
        mEventsDictionary[EventIds.PauseEvent].Notify();
    }

    /// <summary>
    /// Runs in reverse order to Pause. OnEnable restarts the loop after a random delay of up to one
    /// second, but only once Awake has finished.
    /// </summary>
    public void Resume()
    {
        mKnowledge.Paused = false;
        mEventsDictionary[EventIds.ResumeEvent].Notify();
        OnEnable();
    }

    public void Reset()
    {
        mKnowledge.Reset();
    }

    /// <summary>
    /// Only null returns false. A duplicate is warned about and still counts as success.
    /// </summary>
    public bool AddObservable(MonoBehaviour observable)
    {
        if (observable == null)
        {
            Debug.LogError("AddObservable argument is null!");
            return false;
        }
        if (mObservableList.Contains(observable))
        {
            Debug.LogWarning("Observable: " + observable.name + " already added!");
            return true;
        }
        mObservableList.Add(observable);
        return true;
    }

    /// <summary>
    /// An unknown id is always logged. An event with no handler is logged only when requireReceiver
    /// is true.
    /// </summary>
    public void TriggerEvent(string eventId, bool requireReceiver = false)
    {
        if (!mEventsDictionary.ContainsKey(eventId))
        {
            Debug.LogError("Event Id " + eventId + " does not exist!");
            return;
        }
        if (!mEventsDictionary[eventId].Notify())
        {
            if (requireReceiver)
            {
                Debug.LogError("Receiver not found!");
            }
        }
    }
    #endregion

    #region private IEnumerator routines
    IEnumerator EvaluateDelayed(float startInSecs)
    {
        yield return new WaitForSeconds(startInSecs);
        StartCoroutine("Evaluate");
    }

    /// <summary>
    /// Once the AIController is disabled, the loop ends and stays stopped until OnEnable or Resume
    /// starts it again. Within a tick, the environment sensor and OnEvaluate run after every
    /// observable has been sensed, so they see that tick's data.
    /// </summary>
    IEnumerator Evaluate()
    {
        while (true)
        {
            if (!mAIController.enabled)
            {
                yield break;
            }
            for (int i = 0; i < mObservableList.Count; ++i)
            {
                MonoBehaviour observable = mObservableList[i];
                ObservableVisibilitySensor(observable);
                ObservableObservationSensor(observable);
            }
            EnvironmentObservationSensor();
            OnEvaluate();
            yield return new WaitForSeconds(mPerceptionUpdateInterval);
        }
    }
    #endregion

    protected virtual void OnAwake()
    {
        mPlaneController = GetComponent<PlaneController>();
        if (mPlaneController == null)
        {
            Debug.LogError("Plane Controller not found!");
        }

        mAIController = GetComponent<AIController>();

        InitializeEvents();
        // The random start delay of 0 to 1 seconds spreads the first ticks of several controllers
        // apart in time.
        StartCoroutine("EvaluateDelayed", Random.Range(0.0f, 1.0f));
    }

    protected virtual void OnEvaluate()
    {
    }

    /// <summary>
    /// Reports only the paused flag that Pause and Resume maintain.
    /// </summary>
    public bool IsWaiting()
    {
        return mKnowledge.Paused;
    }
    #region abstract methods
    protected abstract void ObservableVisibilitySensor(MonoBehaviour observable);
    protected abstract void ObservableObservationSensor(MonoBehaviour observable);
    protected abstract void EnvironmentObservationSensor();
    #endregion
}
