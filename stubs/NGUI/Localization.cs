// Small working replacement for NGUI's Localization: the selected language.
public static class Localization
{
	public static string language = "English";
}
