/*
 * Plays one named clip at a time on the object's single AudioSource, and plays one-shots over it
 * with a random pitch and volume.
 */
using UnityEngine;

/// <summary>
/// Plays the object's clips by name on its AudioSource. One-shots get a random pitch and volume
/// between the min and max fields.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AudioManager : MonoBehaviour
{
	public AudioClip[] mClips;
	public float mMinPitch = 0.9f;
	public float mMaxPitch = 1.1f;
	public float mMinVolume = 0.8f;
	public float mMaxVolume = 1.0f;

	private AudioSource mAudioSource;

	void Awake()
	{
		mAudioSource = GetComponent<AudioSource>();
	}

	public void Play(string name, bool loop)
	{
		AudioClip clip = FindClip(name);
		if (clip == null)
			return;

		// Swapping the clip replaces any named clip already playing.
		mAudioSource.clip = clip;
		mAudioSource.loop = loop;
		mAudioSource.Play();
	}

	public void Stop(string name)
	{
		AudioClip clip = FindClip(name);
		// A different current clip keeps playing.
		if (clip != null && mAudioSource.clip == clip)
			mAudioSource.Stop();
	}

	public void PlayOneShotRandPitchVol(AudioClip clip)
	{
		// The pitch stays on the source afterwards, so later Play calls also use it.
		mAudioSource.pitch = Random.Range(mMinPitch, mMaxPitch);
		mAudioSource.PlayOneShot(clip, Random.Range(mMinVolume, mMaxVolume));
	}

	private AudioClip FindClip(string name)
	{
		if (mClips != null)
		{
			foreach (AudioClip clip in mClips)
			{
				if (clip != null && clip.name == name)
					return clip;
			}
		}
		// A missing name or null mClips logs and returns null, which Play and Stop treat as
		// nothing to do.
		Debug.LogError("Sound " + name + " not found on " + gameObject.name + "!");
		return null;
	}
}
