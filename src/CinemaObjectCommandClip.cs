using UnityEngine;

// This is the implementation of the 'Object Command' clip.
// A derived clip must be serializable to persist its data.
[System.Serializable]
public class CinemaObjectCommandClip : CinemaClipBase
{
	public enum CommandType
	{
		Activate = 0,
		Deactivate = 1,
		Destroy = 2,
	}

	public CinemaObject Actor = new CinemaObject();
	public CommandType Command;

	static CinemaObjectCommandClip()
	{
		CinemaClipDescriptor descriptor = CreateDescriptor<CinemaObjectCommandClip>();
		descriptor.UiName = "Object Command";
		descriptor.Tooltip = "Activates, deactivates or destroys an object";

		CinemaClipRegistry.RegisterClipType(descriptor);
	}

	// The command runs once at the start, in skip mode too.
	protected override void OnStartClip(CinemaMode mode)
	{
		GameObject actorObject = Actor.GameObject;
		if (actorObject == null)
		{
			Debug.LogError("Actor game object not set in Clip: '" + Name + "'!");
			return;
		}

		switch (Command)
		{
			case CommandType.Activate:
				actorObject.SetActive(true);
				break;
			case CommandType.Deactivate:
				actorObject.SetActive(false);
				break;
			case CommandType.Destroy:
				Object.Destroy(actorObject);
				break;
		}
	}

	protected override bool OnUpdateClip(CinemaMode mode)
	{
		return true;
	}
}
