using UnityEngine;

// This is the implementation of the 'Go To Object' clip.
// A derived clip must be serializable to persist its data.
[System.Serializable]
public class CinemaGoToObjectClip : CinemaClipBase
{
	public CinemaObject Actor = new CinemaObject();
	public CinemaObject Target = new CinemaObject();

	public bool AffectPosition = true;
	public bool AffectRotation = true;
	public bool AffectScale = true;

	private Vector3 mStartPosition;
	private Quaternion mStartRotation;
	private Vector3 mStartScale;

	static CinemaGoToObjectClip()
	{
		CinemaClipDescriptor descriptor = CreateDescriptor<CinemaGoToObjectClip>();
		descriptor.UiName = "Go To Object";
		descriptor.Tooltip = "Moves to a target object over the clip";

		CinemaClipRegistry.RegisterClipType(descriptor);
	}

	// The actor's pose at the start is where the move begins.
	protected override void OnStartClip(CinemaMode mode)
	{
		GameObject actorObject = Actor.GameObject;
		if (actorObject == null || Target.GameObject == null)
		{
			Debug.LogError("Actor or target game object not set in Clip: '" + Name + "'!");
			return;
		}

		mStartPosition = actorObject.transform.position;
		mStartRotation = actorObject.transform.rotation;
		mStartScale = actorObject.transform.localScale;
	}

	// Skip mode, like the end of the clip, puts the actor on the target.
	protected override bool OnUpdateClip(CinemaMode mode)
	{
		bool isFinished = base.OnUpdateClip(mode);

		GameObject actorObject = Actor.GameObject;
		GameObject targetObject = Target.GameObject;
		if (actorObject == null || targetObject == null)
			return true;

		float t = (isFinished || mode == CinemaMode.Skip) ? 1.0f : ClipTime / DurationInSeconds;
		Transform actorTransform = actorObject.transform;
		Transform targetTransform = targetObject.transform;

		if (AffectPosition)
			actorTransform.position = Vector3.Lerp(mStartPosition, targetTransform.position, t);
		if (AffectRotation)
			actorTransform.rotation = Quaternion.Slerp(mStartRotation, targetTransform.rotation, t);
		if (AffectScale)
			actorTransform.localScale = Vector3.Lerp(mStartScale, targetTransform.localScale, t);

		return isFinished;
	}
}
