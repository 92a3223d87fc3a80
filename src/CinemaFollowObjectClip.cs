using UnityEngine;

// This is the implementation of the 'Follow Object' clip.
// A derived clip must be serializable to persist its data.
[System.Serializable]
public class CinemaFollowObjectClip : CinemaClipBase
{
	public CinemaObject Actor = new CinemaObject();
	public CinemaObject Target = new CinemaObject();
	public Vector3 Offset = new Vector3(0.0f, 2.0f, -10.0f);

	static CinemaFollowObjectClip()
	{
		CinemaClipDescriptor descriptor = CreateDescriptor<CinemaFollowObjectClip>();
		descriptor.UiName = "Follow Object";
		descriptor.Tooltip = "Keeps an object at an offset from a target, looking at it";

		CinemaClipRegistry.RegisterClipType(descriptor);
	}

	protected override void OnStartClip(CinemaMode mode)
	{
		Follow();
	}

	// Every update, skip mode included, places the actor once more.
	protected override bool OnUpdateClip(CinemaMode mode)
	{
		bool isFinished = base.OnUpdateClip(mode);
		Follow();
		return isFinished;
	}

	private void Follow()
	{
		GameObject actorObject = Actor.GameObject;
		GameObject targetObject = Target.GameObject;
		if (actorObject == null || targetObject == null)
		{
			Debug.LogError("Actor or target game object not set in Clip: '" + Name + "'!");
			return;
		}

		actorObject.transform.position = targetObject.transform.position + Offset;
		actorObject.transform.LookAt(targetObject.transform);
	}
}
