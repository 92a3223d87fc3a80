using UnityEngine;

// This is the implementation of the 'Spawn Object' clip.
// A derived clip must be serializable to persist its data.
[System.Serializable]
public class CinemaSpawnObjectClip : CinemaClipBase
{    
	public GameObject PrefabSource;

	public bool Rename;
	public string NewName = string.Empty;
	
	public Vector3 Position = Vector3.zero;
	public Vector3 Rotation = Vector3.zero;
	public Vector3 Scale = Vector3.one;
	
	public bool AttachToParent = true;
	public CinemaObject Parent = new CinemaObject();

	static CinemaSpawnObjectClip()
	{
		// This call is required to make the clip and its properties available in the
		// CinemaEditor. After calling this method clip properties can be edited
		// in the editor.
		CinemaClipDescriptor descriptor = CreateDescriptor<CinemaSpawnObjectClip>();
		descriptor.UiName = "Spawn Object";
		descriptor.Tooltip = "Spawns an object";
		
		// Now register this clip so it can be found when adding clips in the CinemaEditor window.
		CinemaClipRegistry.RegisterClipType(descriptor);
	}

	// When implementing a derived class this method will be called when the clip starts playing.
	protected override void OnStartClip(CinemaMode mode)
	{		
		if( PrefabSource != null )
		{
			// A new instance is made on every start, and this clip keeps no reference to it.
			GameObject instance = (GameObject) GameObject.Instantiate(PrefabSource);
			if( instance != null )
			{
				if(Rename)
				{
					instance.name = NewName;				
				}
				
				Transform tform = instance.transform;
				// With no parent object set, the instance stays at the root and the local values
				// below act as world values.
				if( AttachToParent )
				{
					// Attach to parent object
					GameObject parentGo = Parent.GameObject;
					
					if(parentGo != null)
					{
						tform.parent = parentGo.transform;
					}
				}
				
				// Applied after parenting so that Position, Rotation and Scale are relative to the
				// parent.
				tform.localPosition = Position;
				// Rotation holds Euler angles in degrees.
				tform.localRotation = Quaternion.Euler(Rotation);
				tform.localScale = Scale;				
			}
		}
	}
	
	// When implementing a derived class this method will be called when
	// the clip is getting updated.
	// If the method returns true then it's considered done and the clip is
	// removed from the list of active clips.
	protected override bool OnUpdateClip(CinemaMode mode)
	{
		// Spawning happens at start, so the clip finishes on its first update.
		return true;
	}

}
