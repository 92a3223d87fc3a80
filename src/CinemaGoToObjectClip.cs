using UnityEngine;

// This is the implementation of the 'Go To Object' clip: 'Go To Transform' with the target
// object's current pose as the transform to go to.
// A derived clip must be serializable to persist its data.
[System.Serializable]
public class CinemaGoToObjectClip : CinemaGoToTransformClip
{
	public CinemaObject Target = new CinemaObject();

	static CinemaGoToObjectClip()
	{
		CinemaClipDescriptor descriptor = CreateDescriptor<CinemaGoToObjectClip>();
		descriptor.UiName = "Go To Object";
		descriptor.Tooltip = "Moves to a target object over the clip";

		CinemaClipRegistry.RegisterClipType(descriptor);
	}

	protected override bool OnUpdateClip(CinemaMode mode)
	{
		GameObject targetObject = Target.GameObject;
		if (targetObject == null)
		{
			Debug.LogError("Target game object not set in Clip: '" + Name + "'!");
			return true;
		}

		TargetPosition = targetObject.transform.position;
		TargetRotation = targetObject.transform.eulerAngles;
		TargetScale = targetObject.transform.localScale;
		return base.OnUpdateClip(mode);
	}
}
