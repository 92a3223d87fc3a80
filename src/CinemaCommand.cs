/// <summary>
/// What a clip asks of the cinema playing it.
/// </summary>
public enum CinemaCommand
{
	None = 0,
	SkipCinema = 1,
}
