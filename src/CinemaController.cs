using UnityEngine;

/// <summary>
/// Plays a cinema: each clip starts when the cinema's time reaches its start frame and is updated
/// every frame until it is done. A clip's SkipCinema command runs the rest of the clips to their
/// ends in skip mode. Time is real time, so clips that scale time do not slow the cinema.
/// </summary>
public class CinemaController : MonoBehaviour
{
	public string CinemaName = string.Empty;
	public DerivedCinemaClip[] Clips = new DerivedCinemaClip[0];

	private float mTime;
	private bool mPlaying;
	private bool mPaused;
	private CinemaMode mMode = CinemaMode.Play;
	private bool[] mStarted = new bool[0];
	private bool[] mDone = new bool[0];

	public bool Paused
	{
		get { return mPaused; }
		set { mPaused = value; }
	}

	public void PlayCinema()
	{
		// A cinema played again while it plays ends its running clips first.
		if (mPlaying)
			AbortCinema();
		mStarted = new bool[Clips.Length];
		mDone = new bool[Clips.Length];
		for (int i = 0; i < Clips.Length; ++i)
			Clips[i].GetClip().ResetClip();

		mTime = 0.0f;
		mMode = CinemaMode.Play;
		mPaused = false;
		mPlaying = true;
		CinemaManager.Add(this);
	}

	void Update()
	{
		if (!mPlaying || mPaused)
			return;

		mTime += Time.unscaledDeltaTime;

		for (int i = 0; i < Clips.Length && mMode == CinemaMode.Play; ++i)
		{
			CinemaClipBase clip = (CinemaClipBase)Clips[i].GetClip();
			float startTime = Cinema.FramesToSeconds(clip.StartFrame);
			if (!mStarted[i] && mTime >= startTime)
			{
				mStarted[i] = true;
				clip.StartClip(this, mMode);
			}

			if (mStarted[i] && !mDone[i])
			{
				mDone[i] = clip.UpdateClip(mTime - startTime, mMode);
				if (clip.GetCinemaCommand() == CinemaCommand.SkipCinema)
					SkipCinema();
			}
		}

		if (System.Array.TrueForAll(mDone, done => done))
			EndCinema();
	}

	void OnGUI()
	{
		if (!mPlaying)
			return;

		for (int i = 0; i < Clips.Length; ++i)
		{
			if (mStarted[i] && !mDone[i])
				Clips[i].GetClip().OnGUI(mMode);
		}
	}

	/// <summary>
	/// Starts the clips not yet started and runs every clip to its end, in skip mode.
	/// </summary>
	private void SkipCinema()
	{
		mMode = CinemaMode.Skip;
		for (int i = 0; i < Clips.Length; ++i)
		{
			CinemaClipBase clip = (CinemaClipBase)Clips[i].GetClip();
			if (!mStarted[i])
			{
				mStarted[i] = true;
				clip.StartClip(this, mMode);
			}

			if (!mDone[i])
				clip.UpdateClip(clip.DurationInSeconds, mMode);
			mDone[i] = true;
		}
	}

	/// <summary>
	/// Stops the cinema, aborting the clips that are still running.
	/// </summary>
	public void AbortCinema()
	{
		for (int i = 0; i < mDone.Length; ++i)
		{
			if (mStarted[i] && !mDone[i])
				Clips[i].GetClip().AbortClip();
		}
		EndCinema();
	}

	private void EndCinema()
	{
		mPlaying = false;
		CinemaManager.Remove(this);
	}
}
