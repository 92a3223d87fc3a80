/*
 * Runs a behavior tree from a Unity component by holding active nodes in a scheduler queue and
 * stepping them in Update, FixedUpdate and LateUpdate. Insert queues a node and calls its Enter,
 * Terminate sets its final status and calls its Exit, and composite nodes call both on their
 * children through this controller. Each pass fixes its node count at the start, so nodes inserted
 * during a pass are first stepped in the next one.
 */
using UnityEngine;
using Talvavan.BehaviorTree;

[System.Serializable]
public sealed class BehaviorTreeController : MonoBehaviour 
{
	private Behavior mRoot;
    private Scheduler<Behavior> mBehaviorScheduler = new Scheduler<Behavior>(48);
    /// <summary>
    /// When true, Insert and Terminate log the node involved.
    /// </summary>
    public bool mDebug = false;
    public bool mDebugScheduler = false;

    /// <summary>
    /// Write-only; the root is not entered here but inserted by Update the next time the queue is
    /// empty.
    /// </summary>
    public Behavior Tree
    {
        set
        {
            mRoot = value;
        }
    }
	
	private void OnDisable()
	{
	    Reset();
	}
	
	public void Reset()
    {
        // Every queued node is removed, and those not yet invalid are force-terminated so their
        // Exit runs before the scheduler itself is reset.
        int numNodes = mBehaviorScheduler.Count;
        for(int i = 0; i < numNodes; ++i)
        {
            var node = mBehaviorScheduler.RemoveFront();
            if(node.Status != eStatus.kInvalid)
            {
                Terminate(node, eStatus.kForceTerminated);
            }  
        }
        
        mBehaviorScheduler.Reset();
    }
	
	public void Insert(Behavior behavior)
	{
        // A running or suspended node is only logged; it is still queued and entered.
        if((behavior.Status == eStatus.kRunning) 
        || (behavior.Status == eStatus.kSuspended))
        {
            Debug.LogError("GameObject: " + name +  ". Node: Name: " + behavior.Name  + 
            "Type: " + behavior.GetType() + 
            " cannot be inserted with status " + behavior.Status);
        }
        // Queued before Enter, so any child that Enter inserts lands behind this node.
        mBehaviorScheduler.AddBack(behavior);
        if (mDebug) Debug.Log("Entering behavior : " + behavior.Name);
        behavior.Enter();
    }
    
    public void Terminate(Behavior behavior, eStatus status)
    {
		if((status == eStatus.kRunning)
        || (status == eStatus.kSuspended))
        {
            Debug.LogError("Node cannot be terminated with status " + status);
        }
        
        // Status is set before Exit, so Exit and anything it triggers see the final result.
        behavior.Status = status;
        
        if (mDebug) Debug.Log("Terminating behavior : " + ((behavior.Name == string.Empty) ? (behavior.GetType().DeclaringType ?? behavior.GetType()).ToString() : behavior.Name) + " status : " + status);
        
        behavior.Exit();
    }
	
	public void Update() 
	{
		// No pass runs when no time has elapsed, for example while Time.timeScale is 0.
		if (Time.deltaTime == 0) return; 
		
		if(mBehaviorScheduler.Count == 0)
		{
			// An empty queue means the tree has finished or never started, so the root is entered
			// again here.
			if(mRoot != null)
			{
				Insert(mRoot);
			}
			else
			{
				// BT Skeleton not loaded, ensure update is called first though.
				return;
			}
		}
        
        if(mDebugScheduler) Debug.Log("****** Start behavior processing : UPDATE *******");
        
        int numNodes = mBehaviorScheduler.Count;
        for(int i = 0; i < numNodes; ++i)
        {
            var node = mBehaviorScheduler.RemoveFront();
            // Returning here ends the pass; the nodes not yet visited stay in the queue.
            if(node == null) return;
            
            if(mDebugScheduler) Debug.Log("Scheduler executing behavior : " + ((node.Name == string.Empty) ? node.GetType().Name : node.Name));
            
            // Suspended nodes are neither updated nor re-queued below, so they leave the queue
            // without Exit.
            if(node.Status == eStatus.kRunning)
			{
				node.Update();
			}
            
            // If status is invalid node is not processed further.
            if(node.Status != eStatus.kRunning)
            {
                // Terminate the node to ensure a parent node waiting on this node
                // can continue execution.
                if((node.Status == eStatus.kSuccess) || (node.Status == eStatus.kFailure))
                    Terminate(node, node.Status);
            }
            else
            {
                // Example: with [A, B] both running, A returns kSuccess and is terminated; if that
                // inserts C the queue becomes [B, C], and re-adding B gives [C, B].
                mBehaviorScheduler.AddBack(node);
            }
        }
        
        if(mDebugScheduler) Debug.Log("****** End behavior processing *********");

	}

    public void FixedUpdate()
    {
		if (Time.deltaTime == 0) return; 
		
		if(mDebugScheduler) Debug.Log("****** Start behavior processing FIXED UPDATE *******");

		int numNodes = mBehaviorScheduler.Count;
        for(int i = 0; i < numNodes; ++i)
        {
            var node = mBehaviorScheduler.RemoveFront();
            if(node == null) return;

			if(mDebugScheduler) Debug.Log("Scheduler executing behavior : " + ((node.Name == string.Empty) ? node.GetType().Name : node.Name));
            
            if(node.Status == eStatus.kRunning)
			{
				node.FixedUpdate();
			}
            
            // Every node is re-added whatever its status; only Update drops finished or suspended
            // ones.
            mBehaviorScheduler.AddBack(node);
        }
        
        if(mDebugScheduler) Debug.Log("****** End behavior processing *********");
	}
	
	public void LateUpdate()
	{
		if (Time.deltaTime == 0) return; 
		
		if(mDebugScheduler) Debug.Log("****** Start behavior processing LATEUPDATE *******");

		int numNodes = mBehaviorScheduler.Count;
        for(int i = 0; i < numNodes; ++i)
        {
            var node = mBehaviorScheduler.RemoveFront();
            if(node == null) return;
            
            if(mDebugScheduler) Debug.Log("Scheduler executing behavior : " + ((node.Name == string.Empty) ? node.GetType().Name : node.Name));
            
            if(node.Status == eStatus.kRunning)
			{
				node.LateUpdate();
			}
            
            mBehaviorScheduler.AddBack(node);
        }
        
        if(mDebugScheduler) Debug.Log("****** End behavior processing *********");
	}
}
