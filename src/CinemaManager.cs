using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the cinemas that are playing, so menus can pause, resume or abort them.
/// </summary>
public static class CinemaManager
{
	private static List<CinemaController> mPlayingCinemas = new List<CinemaController>();
	private static Texture2D mFadeTexture;

	public static bool IsCinemaPlaying
	{
		get
		{
			mPlayingCinemas.RemoveAll(cinema => cinema == null);
			return mPlayingCinemas.Count > 0;
		}
	}

	public static void Add(CinemaController cinema)
	{
		if (!mPlayingCinemas.Contains(cinema))
			mPlayingCinemas.Add(cinema);
	}

	public static void Remove(CinemaController cinema)
	{
		mPlayingCinemas.Remove(cinema);
	}

	public static void PausePlayingCinemas()
	{
		foreach (CinemaController cinema in mPlayingCinemas.ToArray())
			if (cinema != null) cinema.Paused = true;
	}

	public static void ResumePlayingCinemas()
	{
		foreach (CinemaController cinema in mPlayingCinemas.ToArray())
			if (cinema != null) cinema.Paused = false;
	}

	/// <summary>
	/// Aborts every playing cinema.
	/// </summary>
	public static void Reset()
	{
		foreach (CinemaController cinema in mPlayingCinemas.ToArray())
			if (cinema != null) cinema.AbortCinema();
		mPlayingCinemas.Clear();
	}

	/// <summary>
	/// The white texture the fade clips tint, made once.
	/// </summary>
	public static Texture2D GetFadeTexture()
	{
		if (mFadeTexture == null)
		{
			mFadeTexture = new Texture2D(1, 1);
			mFadeTexture.SetPixel(0, 0, Color.white);
			mFadeTexture.Apply();
		}
		return mFadeTexture;
	}
}
