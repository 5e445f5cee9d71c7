using System;
using System.Text;

namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// Puts parameter values into query text in place of the markers
	/// &lt;%Key|Prompt|DefaultValue|Type|PromptUser%&gt; that ParameterCollection.ParseQuery reads.
	/// </summary>
	internal static class ParamQuery
	{
		public static string Build(ActiveReport3 report, string sql, bool useDefaults)
		{
			return Build(report, report.Parameters, sql, useDefaults);
		}

		/// <summary>
		/// Each marker gives way to the value of the parameter with its key (its default value when
		/// useDefaults is set), as text; a key with no parameter takes the marker's own default part,
		/// and a null value leaves nothing. A "&lt;%" with no closing "%&gt;" stays as it is.
		/// </summary>
		public static string Build(ActiveReport3 report, ParameterCollection parameters, string sql, bool useDefaults)
		{
			StringBuilder result = new StringBuilder();
			int start = 0, open;
			while ((open = sql.IndexOf("<%", start, StringComparison.Ordinal)) != -1)
			{
				int close = sql.IndexOf("%>", open + 2, StringComparison.Ordinal);
				if (close == -1)
					break;
				result.Append(sql, start, open - start);
				string[] parts = sql.Substring(open + 2, close - open - 2).Split('|');
				Parameter parameter = parameters[parts[0]];
				if (parameter != null)
					result.Append(useDefaults ? parameter.DefaultValue : parameter.Value);
				else if (parts.Length > 2)
					result.Append(parts[2]);
				start = close + 2;
			}
			return result.Append(sql, start, sql.Length - start).ToString();
		}
	}
}
