/*
 * Records which planes have passed this checkpoint, keyed by plane id. A plane counts only if it
 * has already passed the previous checkpoint, or if no previous checkpoint is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class LapCheckPoint : MonoBehaviour
{
	public LapCheckPoint mPrevCheckPoint;

	HashSet<int> mPlaneTriggered = new HashSet<int>();

	void OnEnable()
	{
		mPlaneTriggered.Clear();
	}

	public bool CheckTriggeredFlag(int planeId)
	{
		return mPlaneTriggered.Contains(planeId);
	}

	public bool ResetTriggerFlag(int planeId)
	{
		return mPlaneTriggered.Remove(planeId);
	}
	
	void OnTriggerEnter(Collider collider)
	{
		PlaneController plane = collider.GetComponent<PlaneController>();

		if (!plane)
			return;

		int planeId = plane.PlaneId;

		if (mPlaneTriggered.Contains(planeId))
			return;

		// Chaining through mPrevCheckPoint makes the order count: passing checkpoints out of order
		// leaves this one unflagged.
		if (mPrevCheckPoint == null || mPrevCheckPoint.CheckTriggeredFlag(planeId))
			mPlaneTriggered.Add(planeId);
	}
}
