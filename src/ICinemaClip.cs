/// <summary>
/// What a CinemaController calls on the clips of its timeline.
/// </summary>
public interface ICinemaClip
{
	void StartClip(CinemaController controller, CinemaMode mode);
	bool UpdateClip(float clipTime, CinemaMode mode);
	void ResetClip();
	void AbortClip();
	void OnGUI(CinemaMode mode);
	CinemaCommand GetCinemaCommand();
}
