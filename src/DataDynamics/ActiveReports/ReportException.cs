using System;

namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// An error in a report's layout or run.
	/// </summary>
	[Serializable]
	public class ReportException : ApplicationException
	{
		public ReportException()
		{
		}

		public ReportException(string message) : base(message)
		{
		}

		public ReportException(string message, Exception innerException) : base(message, innerException)
		{
		}

		protected ReportException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}
	}

	/// <summary>
	/// An error reading a report's data source.
	/// </summary>
	[Serializable]
	public class ReportDataException : ReportException
	{
		public ReportDataException(string message) : base(message)
		{
		}

		public ReportDataException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	/// <summary>
	/// An error compiling or running a report's script or a control's expression.
	/// </summary>
	[Serializable]
	public class ReportScriptException : ReportException
	{
		public ReportScriptException(string message) : base(message)
		{
		}

		public ReportScriptException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
