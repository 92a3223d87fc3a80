/// <summary>
/// An effect that EffectManager can play, stop and unparent, whatever drives it.
/// </summary>
public interface IActivateableEffect
{
	void Activate(bool loop = false);
	void Deactivate(bool clear = false);
	void Detach();
}
