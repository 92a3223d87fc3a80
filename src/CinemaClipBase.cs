/*
 * Holds a clip's timing and the hooks a CinemaController drives. StartClip records the controller
 * and zeroes the clock. UpdateClip stores the elapsed seconds the controller passes in and asks
 * the derived hook whether the clip is done. ResetClip zeroes the clock before a replay, and
 * AbortClip lets a running clip end early. Duration defaults to Cinema.FrameRate frames, which is
 * one second.
 */
using UnityEngine;

/// <summary>
/// Base of the cinema clips. A clip starts at StartFrame on its cinema's timeline and runs for
/// Duration frames; derived clips override the On* hooks.
/// </summary>
[System.Serializable]
public abstract class CinemaClipBase : ICinemaClip
{
	public string Name = string.Empty;
	public int StartFrame;
	public int Duration = Cinema.FrameRate;

	private float mClipTime;
	private CinemaController mCinemaController;

	public float DurationInSeconds
	{
		get { return Cinema.FramesToSeconds(Duration); }
	}

	/// <summary>
	/// Seconds since the clip started.
	/// </summary>
	public float ClipTime
	{
		get { return mClipTime; }
	}

	public CinemaController CinemaController
	{
		get { return mCinemaController; }
	}

	protected static CinemaClipDescriptor CreateDescriptor<T>() where T : CinemaClipBase
	{
		return new CinemaClipDescriptor(typeof(T));
	}

	public void StartClip(CinemaController controller, CinemaMode mode)
	{
		mCinemaController = controller;
		mClipTime = 0.0f;
		OnStartClip(mode);
	}

	public bool UpdateClip(float clipTime, CinemaMode mode)
	{
		// The time is stored before the hook runs, so a derived OnUpdateClip reads the current
		// ClipTime.
		mClipTime = clipTime;
		return OnUpdateClip(mode);
	}

	public void ResetClip()
	{
		mClipTime = 0.0f;
		OnResetClip();
	}

	public void AbortClip()
	{
		OnAbortClip();
	}

	protected virtual void OnStartClip(CinemaMode mode)
	{
	}

	protected virtual bool OnUpdateClip(CinemaMode mode)
	{
		// With Duration 45 the clip lasts 1.5 s, and the first update at or past 1.5 s reports it
		// done. Skip mode passes DurationInSeconds, so the clip finishes at once.
		return mClipTime >= DurationInSeconds;
	}

	protected virtual void OnResetClip()
	{
	}

	protected virtual void OnAbortClip()
	{
	}

	public virtual void OnGUI(CinemaMode mode)
	{
	}

	public virtual CinemaCommand GetCinemaCommand()
	{
		return CinemaCommand.None;
	}

	public virtual int CalculateAutoDuration()
	{
		return Duration;
	}

	public virtual int NumAssetProperties()
	{
		return 0;
	}

	public virtual string GetAssetProperty(int index)
	{
		return null;
	}

	public virtual string GetAssetNameProperty(int index)
	{
		return null;
	}
}
