using UnityEngine;

// This is the implementation of the 'Warp To Object' clip.
// A derived clip must be serializable to persist its data.
[System.Serializable]
public class CinemaWarpToObjectClip : CinemaClipBase
{   
	public CinemaObject Actor = new CinemaObject();
	
	public CinemaObject Target = new CinemaObject();
	
	public bool AffectPosition = true;
	public bool AffectRotation = true;
	public bool AffectScale = true;
	
	static CinemaWarpToObjectClip()
	{
		// This call is required to make the clip and its properties available in the
		// CinemaEditor. After calling this method clip properties can be edited
		// in the editor.
		CinemaClipDescriptor descriptor = CreateDescriptor<CinemaWarpToObjectClip>();
		descriptor.UiName = "Warp To Object";
		descriptor.Tooltip = "Move to a target object instantly";
		
		// Now register this clip so it can be found when adding clips in the CinemaEditor window.
		CinemaClipRegistry.RegisterClipType(descriptor);
	}
	
	// When implementing a derived class this method will be called when the clip starts playing.
	protected override void OnStartClip(CinemaMode mode)
	{			
		// Both wrappers and both game objects must exist, or nothing moves and errors are logged.
		if (Actor != null && Target != null)
		{
			GameObject actorObject = Actor.GameObject;
			GameObject targetObject = Target.GameObject;
			
			if (actorObject != null && targetObject != null)
			{
				Transform actorTransform = actorObject.transform;
				Transform targetTransform = targetObject.transform;
				
				// Position and rotation are copied in world space but scale only as local scale,
				// so actors under different parents can end up with different visible sizes.
				if (AffectPosition)
				{
					actorTransform.position = targetTransform.position;	
				}
				if (AffectRotation)
				{
					actorTransform.rotation = targetTransform.rotation;	
				}
				if (AffectScale)
				{
					actorTransform.localScale = targetTransform.localScale;	
				}
			}
			else
			{
				// Each missing object is reported separately, so one start can log both errors.
				if(Actor.GameObject == null)
				{
							Debug.LogError("Actor game object not set in Clip: '" + Name + 
							"' in Cinema game object: '" + CinemaController.name + 
							"' with Cinema name: '" + CinemaController.CinemaName + "'!");	
				}
				if(Target.GameObject == null)
				{
							Debug.LogError("Target game object not set in Clip: '" + Name + 
							"' in Cinema game object: '" + CinemaController.name + 
							"' with Cinema name: '" + CinemaController.CinemaName + "'!");	
				}
			}
		}
		else
		{
			// Both missing wrappers are reported, each with its own message.
			if (Actor == null)
			{
				Debug.LogError("Actor cinema object doesn't exist!");	
			}
			if (Target == null)
			{
				Debug.LogError("Target cinema object doesn't exist!");	
			}
		}

	}
	
	// When implementing a derived class this method will be called when
	// the clip is getting updated.
	// If the method returns true then it's considered done and the clip is
	// removed from the list of active clips.
	protected override bool OnUpdateClip(CinemaMode mode)
	{
		// The warp happens at start, so the clip finishes on its first update.
		return true;
	}
	
}
