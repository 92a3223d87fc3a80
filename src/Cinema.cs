/// <summary>
/// The cinema timeline's frame rate and conversions between frames and seconds.
/// </summary>
public static class Cinema
{
	public const int FrameRate = 30;

	public static float FramesToSeconds(int frames)
	{
		return (float)frames / FrameRate;
	}

	public static int SecondsToFrames(float seconds)
	{
		return UnityEngine.Mathf.RoundToInt(seconds * FrameRate);
	}
}
