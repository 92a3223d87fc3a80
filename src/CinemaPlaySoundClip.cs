using UnityEngine;

// This is the implementation of the 'PlaySound' clip.
// A derived clip must be serializable to persist its data.
[System.Serializable]
public class CinemaPlaySoundClip : CinemaClipBase
{    
	public AudioClip SoundClip;
	public string SoundClipName;
	private AudioSource mAudioSource;
	
	public bool AutoDuration = true;
	
	public CinemaObject Actor = new CinemaObject();

	static CinemaPlaySoundClip()
	{
		// This call is required to make the clip and its properties available in the
		// CinemaEditor. After calling this method clip properties can be edited
		// in the editor.
		CinemaClipDescriptor descriptor = CreateDescriptor<CinemaPlaySoundClip>();
		descriptor.UiName = "Play Sound";
		descriptor.Tooltip = "Plays an audio clip";
		
		// Now register this clip so it can be found when adding clips in the CinemaEditor window.
		CinemaClipRegistry.RegisterClipType(descriptor);
	}

	public override int CalculateAutoDuration()
	{
		// Refreshes the audio source lookup and the stored name before measuring; with no
		// SoundClip the current Duration comes back unchanged.
		SyncSoundClip();
		int clipDuration = Duration;
		
		// Make sure the sound will fit in the clip
		if (SoundClip != null)
		{				
			float clipLength = SoundClip.length;
			// Length in seconds becomes frames, so the auto duration follows the asset and not the
			// edited Duration.
			clipDuration = Cinema.SecondsToFrames(clipLength);
		}
		return clipDuration;
	}
	
	public override int NumAssetProperties()
	{
		// How many properties the asset has
		return 1;
	}
	
	/// <summary>
	/// The index is ignored; there is a single asset property, as NumAssetProperties reports.
	/// </summary>
	public override string GetAssetProperty( int index )
	{
		// Get the type of the asset property
		return "SoundClip";
	}
	
	public override string GetAssetNameProperty( int index )
	{
		// Get the name of the asset property
		return "SoundClipName";
	}

	// When implementing a derived class this method will be called when the clip starts playing.
	protected override void OnStartClip(CinemaMode mode)
	{		
		// The audio source is looked up again on every start, so a change of actor since the last
		// play is picked up.
		SyncSoundClip();
		
		if( Actor != null && SoundClip != null && mode != CinemaMode.Skip ) //Don't need to play sound in skip mode
		{
			if(mAudioSource)
			{
				mAudioSource.clip = SoundClip;
				mAudioSource.Play();
			}
			else
			{
				string actorName = null;
				if( Actor.GameObject == null )
				{
					actorName = "null";						
				}
				else
				{
					actorName = Actor.GameObject.name;
				}
				// Reached only when Actor and SoundClip are set but neither the actor nor its
				// children has an AudioSource.
				Debug.Log("Cinema - PlaySound - Supported audio component not found on "+actorName);
			}
		}
	}
	
	// When implementing a derived class this method will be called when
	// the clip is getting updated.
	// If the method returns true then it's considered done and the clip is
	// removed from the list of active clips.
	protected override bool OnUpdateClip(CinemaMode mode)
	{
		// The clip finishes on its first update while the AudioSource keeps playing.
		return true;
	}
	
	private void InitAudioComponents()
	{
		mAudioSource = null;
		if(Actor != null)
		{
			GameObject gameObject = Actor.GameObject;
			if(gameObject!=null)
			{
				// Searches the actor and its children; the first AudioSource found is used.
				mAudioSource = gameObject.GetComponentInChildren<AudioSource>();
			}
		}
	}
	
	private void SyncSoundClip()
	{
		InitAudioComponents();
		
		// Sync SoundClipName to asset
		if (SoundClip != null)
		{			
			// When SoundClip is null the last stored name is kept.
			SoundClipName = SoundClip.name;
		}
	}


}
