namespace Localization
{
	/// <summary>
	/// Strings of the style-sheet and RTF code. No resource file ships with the library,
	/// so each lookup gives back the text its caller passes as the fallback.
	/// </summary>
	internal class ResourceStrings
	{
		internal static string GetString(string key, string defaultText)
		{
			return defaultText;
		}

		internal static string ixf(string key, string defaultText)
		{
			return GetString(key, defaultText);
		}
	}
}

namespace Localization2
{
	/// <summary>
	/// Strings of the style sheets; as in <see cref="Localization.ResourceStrings"/>, the fallback text.
	/// </summary>
	internal class ResourceStrings
	{
		internal static string GetLocalizedString(string key, string defaultText)
		{
			return Localization.ResourceStrings.GetString(key, defaultText);
		}
	}
}
