/// <summary>
/// Something that goes back to its starting state when asked.
/// </summary>
public interface IMustReset
{
	void Reset();
}
