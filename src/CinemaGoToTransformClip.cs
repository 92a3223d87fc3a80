using UnityEngine;

// This is the implementation of the 'Go To Transform' clip.
// A derived clip must be serializable to persist its data.
[System.Serializable]
public class CinemaGoToTransformClip : CinemaClipBase
{
	public CinemaObject Actor = new CinemaObject();
	public Vector3 TargetPosition;
	public Vector3 TargetRotation;
	public Vector3 TargetScale = Vector3.one;

	public bool AffectPosition = true;
	public bool AffectRotation = true;
	public bool AffectScale = true;

	private Vector3 mStartPosition;
	private Quaternion mStartRotation;
	private Vector3 mStartScale;

	static CinemaGoToTransformClip()
	{
		CinemaClipDescriptor descriptor = CreateDescriptor<CinemaGoToTransformClip>();
		descriptor.UiName = "Go To Transform";
		descriptor.Tooltip = "Moves to a target transform over the clip";

		CinemaClipRegistry.RegisterClipType(descriptor);
	}

	// The actor's pose at the start is where the move begins.
	protected override void OnStartClip(CinemaMode mode)
	{
		GameObject actorObject = Actor.GameObject;
		if (actorObject == null)
		{
			Debug.LogError("Actor game object not set in Clip: '" + Name + "'!");
			return;
		}

		mStartPosition = actorObject.transform.position;
		mStartRotation = actorObject.transform.rotation;
		mStartScale = actorObject.transform.localScale;
	}

	// Skip mode, like the end of the clip, puts the actor at the target transform.
	protected override bool OnUpdateClip(CinemaMode mode)
	{
		bool isFinished = base.OnUpdateClip(mode);

		GameObject actorObject = Actor.GameObject;
		if (actorObject == null)
			return true;

		float t = (isFinished || mode == CinemaMode.Skip) ? 1.0f : ClipTime / DurationInSeconds;
		Transform tform = actorObject.transform;

		if (AffectPosition)
			tform.position = Vector3.Lerp(mStartPosition, TargetPosition, t);
		if (AffectRotation)
			tform.rotation = Quaternion.Slerp(mStartRotation, Quaternion.Euler(TargetRotation), t);
		if (AffectScale)
			tform.localScale = Vector3.Lerp(mStartScale, TargetScale, t);

		return isFinished;
	}
}
