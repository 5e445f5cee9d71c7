using System;

namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// Data for the section inserted and removed events.
	/// </summary>
	public class SectionEventArgs : EventArgs
	{
		private Section m_section;
		private int m_index;

		public SectionEventArgs(Section section, int index)
		{
			m_section = section;
			m_index = index;
		}

		public Section Section
		{
			get { return m_section; }
		}

		public int Index
		{
			get { return m_index; }
		}
	}

	/// <summary>
	/// Data for the control added and removed events.
	/// </summary>
	public class ARControlEventArgs : EventArgs
	{
		private ARControl m_control;

		public ARControlEventArgs(ARControl control)
		{
			m_control = control;
		}

		public ARControl Control
		{
			get { return m_control; }
		}
	}

	/// <summary>
	/// Data for the FetchData event: a handler sets EOF to false while it has another record.
	/// </summary>
	public class FetchEventArgs : EventArgs
	{
		public bool EOF;
	}

	/// <summary>
	/// Represents the method that handles the FetchData event.
	/// </summary>
	public delegate void FetchEventHandler(object sender, FetchEventArgs eArgs);
}
