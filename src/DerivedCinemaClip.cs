using UnityEngine;
using System.Collections.Generic;

// This class contains all derived clips. The Unity editor will only search the most
// derived type for properties so make sure to include all derived clips along with
// a clip type name to get the editing experience to work.

[System.Serializable]
public class DerivedCinemaClip
{
    // Clip type name is stored as a string because Unity has trouble serializing the
    // type field even though it's specified as serializable.
	public string ClipTypeName = string.Empty;
	
	public CinemaChangeRenderSettingsClip CinemaChangeRenderSettingsClip = new CinemaChangeRenderSettingsClip();	
	public CinemaChangeGameStateClip CinemaChangeGameStateClip = new CinemaChangeGameStateClip();	
	public CinemaFadeScreenClip CinemaFadeScreenClip = new CinemaFadeScreenClip();	
	public CinemaFollowObjectClip CinemaFollowObjectClip = new CinemaFollowObjectClip();	
	public CinemaGoToObjectClip CinemaGoToObjectClip = new CinemaGoToObjectClip();	
	public CinemaGoToTransformClip CinemaGoToTransformClip = new CinemaGoToTransformClip();	
	public CinemaObjectCommandClip CinemaObjectCommandClip = new CinemaObjectCommandClip();	
	public CinemaPlayAnimationClip CinemaPlayAnimationClip = new CinemaPlayAnimationClip();	
	public CinemaPlaySoundClip CinemaPlaySoundClip = new CinemaPlaySoundClip();	
	public CinemaSkipCinemaClip CinemaSkipCinemaClip = new CinemaSkipCinemaClip();	
	public CinemaSpawnObjectClip CinemaSpawnObjectClip = new CinemaSpawnObjectClip();	
	public CinemaWarpToObjectClip CinemaWarpToObjectClip = new CinemaWarpToObjectClip();	
	public CinemaWarpToTransformClip CinemaWarpToTransformClip = new CinemaWarpToTransformClip();
	public CinemaGUITextureClip CinemaGUITextureClip = new CinemaGUITextureClip();
	public CinemaScaleTimeClip CinemaScaleTimeClip = new CinemaScaleTimeClip();


	/// <summary>
	/// Unity does not serialize this private list; the constructor fills it from the fields above,
	/// so a new clip type needs both a field and an Add.
	/// </summary>
	private List<ICinemaClip> mClips = new List<ICinemaClip>();	
	
	// Constructor
	public DerivedCinemaClip()
	{
		// Each type is added once, so GetClip finds at most one match.
		mClips.Add(CinemaChangeRenderSettingsClip);		
		mClips.Add(CinemaChangeGameStateClip);		
		mClips.Add(CinemaFadeScreenClip);		
		mClips.Add(CinemaFollowObjectClip);		
		mClips.Add(CinemaGoToObjectClip);		
		mClips.Add(CinemaGoToTransformClip);		
		mClips.Add(CinemaObjectCommandClip);		
		mClips.Add(CinemaPlayAnimationClip);		
		mClips.Add(CinemaPlaySoundClip);		
		mClips.Add(CinemaSkipCinemaClip);		
		mClips.Add(CinemaSpawnObjectClip);		
		mClips.Add(CinemaWarpToObjectClip);		
		mClips.Add(CinemaWarpToTransformClip);					
		mClips.Add(CinemaGUITextureClip);					
		mClips.Add(CinemaScaleTimeClip);					
	}
	
	// Gets the clip descriptor for this clip.
	public CinemaClipDescriptor GetDescriptor()
	{
		// Depends on ClipTypeName resolving to a registered type.
		return CinemaClipRegistry.FindDescriptorByType(GetClipType());
	}
	
	// Gets the clip type as a System.Type
	public System.Type GetClipType()
	{		
		// A name without an assembly resolves only in the calling assembly or mscorlib; an unknown
		// name gives null.
		return System.Type.GetType(ClipTypeName);
	}
	
	public void SetClipType(System.Type clipType)
	{

		// Cleared first, so a type not held here leaves the name empty instead of keeping the
		// previous one.
		ClipTypeName = string.Empty;

		ICinemaClip clip = GetClip(clipType);
		if( clip != null )
		{
			// ToString gives the namespace-qualified name without the assembly, which GetClipType
			// resolves back.
			ClipTypeName = clipType.ToString();
		}
	}	
	
	// Gets the derived instance of this clip based on the clip type.
	public ICinemaClip GetClip()
	{
		return GetClip(GetClipType());
	}
	
	
	// Gets the derived instance of this clip based on a specific type parameter.
	public T GetClip<T>() where T: class, ICinemaClip
	{
		// Null when T is not one of the held clip types.
		return GetClip(typeof(T)) as T;
	}

	
	// Gets the derived instance of this clip based on the specified type object.
	public ICinemaClip GetClip(System.Type clipType)
	{
		ICinemaClip clip = null;		
		
		for(int i=0; i < mClips.Count; i++)
		{		
			ICinemaClip curClip = mClips[i];
			System.Type curClipType = curClip.GetType();
			
			// Match is on the exact type; a subclass of a held clip type is not found.
			if(curClipType == clipType)
			{					
				clip = curClip;
				break;
			}
		}

		return clip;
	}
}
