namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// Report strings. The library ships no resource file, so each lookup gives back
	/// the text its caller passes as the fallback.
	/// </summary>
	internal static class Resources2
	{
		internal static class ReportStrings
		{
			internal static string GetString(string key, string defaultText)
			{
				return defaultText;
			}

			internal static string GetLocalizedString(string key, string defaultText)
			{
				return GetString(key, defaultText);
			}

			internal static string ixf(string key, string defaultText)
			{
				return GetString(key, defaultText);
			}
		}
	}
}
