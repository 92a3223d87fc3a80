/// <summary>
/// How a cinema runs its clips: played in time, or skipped straight to their end states.
/// </summary>
public enum CinemaMode
{
	Play = 0,
	Skip = 1,
}
