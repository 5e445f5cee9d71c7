using System;
using System.IO;
using System.Windows.Forms;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.DataSources;

namespace OrdersPreview
{
	/// <summary>
	/// Loads the layout file named on the command line, runs the report and shows its pages in
	/// the preview window.
	/// </summary>
	public static class Program
	{
		[STAThread]
		public static int Main(string[] args)
		{
			if (args.Length != 1)
			{
				Console.Error.WriteLine("usage: OrdersPreview <layout file>");
				return 1;
			}
			Application.Run(Open(args[0]));
			return 0;
		}

		/// <summary>
		/// Runs the report of the given layout and returns the preview window on its document.
		/// </summary>
		public static Form Open(string layoutFile)
		{
			ActiveReport3 report = new ActiveReport3();
			report.LoadLayout(layoutFile);
			// An XML data file named in the layout is found beside the layout.
			XMLDataSource data = report.DataSource as XMLDataSource;
			if (data != null && data.FileURL != null)
				data.FileURL = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(layoutFile)), data.FileURL);
			// Show runs the report and opens the preview window on its document.
			report.Show();
			return Application.OpenForms[Application.OpenForms.Count - 1];
		}
	}
}
