/*
 * Turns a yes/no test into kSuccess or kFailure, taken from a BoolVariable, a ConditionFn, or the
 * outcome of an EventListener run through the controller. The first two are evaluated once in
 * Enter; the listener form suspends the condition, inserts the listener and waits for
 * OnChildComplete. mResultOnSuccess sets the polarity: kFailure swaps the two results.
 */
namespace Talvavan.BehaviorTree
{
    public class Condition : Behavior
    {
        private BoolVariable mConditionVariable;
        private ConditionFn mConditionFn;
        private EventListener mEventListener;
        private BehaviorTreeController mController;
        /// <summary>
        /// One delegate is built and reused so the same handler is added in Enter and removed in
        /// OnChildComplete or Exit, as the stack in BehaviorCompleteEvent requires.
        /// </summary>
        private OnBehaviorCompleteHandler mCachedHandler;
        /// <summary>
        /// With any value other than kSuccess or kFailure, Enter reports kFailure whatever the test
        /// gives.
        /// </summary>
        private eStatus mResultOnSuccess;
        
        public Condition(string name, BoolVariable conditionVariable, eStatus successOnResult = eStatus.kSuccess)
        {
            Name = name;
            mConditionVariable = conditionVariable;
            mResultOnSuccess = successOnResult;
            
            if((mResultOnSuccess != eStatus.kFailure) && (mResultOnSuccess != eStatus.kSuccess))
            {
                UnityEngine.Debug.LogError("Result status " + mResultOnSuccess + " not supported for conditions!");
            }

            // Errors here are only logged; construction still completes.
            if(mConditionVariable == null)
            {
                UnityEngine.Debug.LogError("BoolVariable cannot be null!");
            }
        }
        
        public Condition(string name, ConditionFn condition, eStatus successOnResult = eStatus.kSuccess)
        {
            Name = name;
            mConditionFn = condition;
            mResultOnSuccess = successOnResult;
            
            if((mResultOnSuccess != eStatus.kFailure) && (mResultOnSuccess != eStatus.kSuccess))
            {
                UnityEngine.Debug.LogError("Result status " + mResultOnSuccess + " not supported for conditions!");
            }
            
            if(mConditionFn == null)
            {
                UnityEngine.Debug.LogError("Condition delegate cannot be null!");
            }
        }
        
        public Condition(string name, EventListener eventListener, BehaviorTreeController controller, eStatus resultOnSuccess = eStatus.kSuccess)
        {
            Name = name;
            mEventListener = eventListener;
            mController = controller;
            mResultOnSuccess = resultOnSuccess;
            
            if((mResultOnSuccess != eStatus.kFailure) && (mResultOnSuccess != eStatus.kSuccess))
            {
                UnityEngine.Debug.LogError("Result status " + mResultOnSuccess + " not supported for conditions!");
            }
            
            if(mEventListener == null)
            {
                UnityEngine.Debug.LogError("EventListener cannot be null!");
            }
            
            if(mController == null)
            {
                UnityEngine.Debug.LogError("BehaviorTreeController cannot be null!");
            }

            if(mEventListener != null)
            {
                if(mCachedHandler == null)
                    mCachedHandler = new OnBehaviorCompleteHandler(OnChildComplete);
            }
        }
        
        public override void Enter()
        {
            base.Enter();
            bool condition = false;
            
            if(mEventListener != null)
            {
                // The handler is pushed before Insert, so it is registered before the listener's
                // Enter runs.
                mEventListener.OnCompleteEvent.Add(mCachedHandler);
                mController.Insert(mEventListener);
                // Being suspended, this node is dropped from the queue by the next Update, and its
                // result arrives through OnChildComplete.
                Status = eStatus.kSuspended;
            }
            else
            {
                // A BoolVariable takes precedence over a ConditionFn; with neither, the test
                // counts as false.
                if(mConditionVariable != null)
                    condition = mConditionVariable.Value;
                else if(mConditionFn != null)
                    condition = mConditionFn();
                    
                // Example: with mResultOnSuccess kFailure, a true test gives kFailure and a false
                // test kSuccess; with kSuccess the result follows the test.
                if(condition == true)
                {
                    // Set after base.Enter, so it overrides any status that call set; the next
                    // Update finds the node not running and terminates it with this result.
                    Status = ((mResultOnSuccess == eStatus.kSuccess) ? eStatus.kSuccess : eStatus.kFailure);
                }
                else
                {
                    Status = ((mResultOnSuccess == eStatus.kFailure) ? eStatus.kSuccess : eStatus.kFailure);
                }
            }
        }
        
        public override void Exit()
        {
            if(Status == eStatus.kInvalid)
            {
                UnityEngine.Debug.LogError("Condition exiting with Invalid status!");
            }
            
            // Match the event added in Enter.
            if(mEventListener != null)
            {
                // A listener that already finished has had the handler removed in OnChildComplete,
                // and removing it again would log an error.
                if((mEventListener.Status == eStatus.kRunning) ||
                   (mEventListener.Status == eStatus.kSuspended))
                {
                    mEventListener.OnCompleteEvent.Remove(mCachedHandler);
                    // Removal comes first so this condition's handler is off the listener's stack
                    // before the listener exits.
                    mController.Terminate(mEventListener, eStatus.kForceTerminated);
                }
            }

            base.Exit();
        }
        
        protected void OnChildComplete(Behavior child, eStatus status)
        {
            // Removing it restores the listener's handler stack to its state before Enter.
            child.OnCompleteEvent.Remove(mCachedHandler);

            if(status == eStatus.kFailure)
            {
                mController.Terminate(this, ((mResultOnSuccess == eStatus.kFailure) ? eStatus.kSuccess : eStatus.kFailure));
            }
            else if(status == eStatus.kSuccess)
            {
                mController.Terminate(this, ((mResultOnSuccess == eStatus.kSuccess) ? eStatus.kSuccess : eStatus.kFailure));
            }
            else if(status == eStatus.kForceTerminated)
            {
                // Case where the parent wants to force terminate.
                mController.Terminate(this, status);
            }
            else
            {
                // For any other status the condition is not terminated and stays suspended.
                UnityEngine.Debug.LogError("Behavior: " + child.Name + " finished with status " + status);
            }
        }
    }
}
