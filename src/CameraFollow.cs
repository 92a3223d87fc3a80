using UnityEngine;

/// <summary>
/// Keeps the main camera behind and above its follow target, looking at its look-at target. In
/// crash mode there is nothing to follow: the camera only keeps looking at its target while its
/// rigidbody carries it.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class CameraFollow : MonoBehaviour
{
	public enum eMode
	{
		Normal,
		Crash,
	}

	public float mDistance = 10.0f;
	public float mHeight = 3.0f;
	public float mDamping = 5.0f;

	public Transform mLookAtTarget;
	public Transform mFollowTarget;

	private eMode mMode = eMode.Normal;

	public eMode Mode
	{
		get { return mMode; }
		set { mMode = value; }
	}

	public Transform LookAtTarget
	{
		get { return mLookAtTarget; }
		set { mLookAtTarget = value; }
	}

	public Transform FollowTarget
	{
		get { return mFollowTarget; }
		set { mFollowTarget = value; }
	}

	void LateUpdate()
	{
		if (mMode == eMode.Normal)
		{
			// The player plane is spawned at run time, so it is looked up when no target was set.
			if (mFollowTarget == null)
			{
				GameObject player = GameObject.FindGameObjectWithTag("Player");
				if (player == null)
					return;

				mFollowTarget = player.transform;
				mLookAtTarget = mLookAtTarget != null ? mLookAtTarget : player.transform;
			}

			Vector3 wantedPosition = mFollowTarget.position - mFollowTarget.forward * mDistance + Vector3.up * mHeight;
			transform.position = Vector3.Lerp(transform.position, wantedPosition, mDamping * Time.deltaTime);
		}

		if (mLookAtTarget != null)
			transform.LookAt(mLookAtTarget);
	}
}
