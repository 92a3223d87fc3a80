using UnityEngine;

// This is the implementation of the 'Warp To Transform' clip.
// A derived clip must be serializable to persist its data.
[System.Serializable]
public class CinemaWarpToTransformClip : CinemaClipBase
{    
	public CinemaObject Actor = new CinemaObject();
	
	public Vector3 TargetPosition;
	public Vector3 TargetRotation;
	
	private GameObject mActorObject;
	
	public bool AffectPosition = true;
	public bool AffectRotation = true;
	public bool AffectScale = true;
	
	public Vector3 TargetScale = Vector3.one;
	
	static CinemaWarpToTransformClip()
	{
		// This call is required to make the clip and its properties available in the
		// CinemaEditor. After calling this method clip properties can be edited
		// in the editor.
		CinemaClipDescriptor descriptor = CreateDescriptor<CinemaWarpToTransformClip>();
		descriptor.UiName = "Warp To Transform";
		descriptor.Tooltip = "Move to a target transform instantly";
		
		// Now register this clip so it can be found when adding clips in the CinemaEditor window.
		CinemaClipRegistry.RegisterClipType(descriptor);
	}
	
	// When implementing a derived class this method will be called when the clip starts playing.
	protected override void OnStartClip(CinemaMode mode)
	{			
		if (Actor != null)
		{
			// The actor object is read fresh on each start and used only within this method.
			mActorObject = Actor.GameObject;
			if(mActorObject != null)
			{

			
				Transform tform = mActorObject.transform;

				if(AffectPosition)
				{
					// TargetPosition and TargetRotation are world space, while TargetScale is
					// applied as local scale.
					tform.position = TargetPosition;
				}
				
				if(AffectRotation)
				{
					Quaternion rot = Quaternion.identity;
					// TargetRotation holds Euler angles in degrees.
					rot.eulerAngles = TargetRotation;
					tform.rotation = rot;
				}
				
				if(AffectScale)
				{
					tform.localScale = TargetScale;
				}
			}
				
			else if(Actor.GameObject == null)
			{
				// This branch is reached only when the actor object is missing.
				Debug.LogError("Actor game object not set in Clip: '" + Name + 
				"' in Cinema game object: '" + CinemaController.name + 
				"' with Cinema name: '" + CinemaController.CinemaName + "'!");	
			}
		}
		else if (Actor == null)
		{
			Debug.LogError("Actor cinema object doesn't exist!");	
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
