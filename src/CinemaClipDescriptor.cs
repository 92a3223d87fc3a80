/// <summary>
/// Describes a clip type for the cinema editor: its name, tooltip and type.
/// </summary>
public class CinemaClipDescriptor
{
	public string UiName = string.Empty;
	public string Tooltip = string.Empty;

	private System.Type mClipType;

	public CinemaClipDescriptor(System.Type clipType)
	{
		mClipType = clipType;
	}

	public System.Type ClipType
	{
		get { return mClipType; }
	}
}
