/*
 * Window that hosts one Viewer docked to fill the client area and exposes that viewer's document
 * through ReportDocument.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using DataDynamics.ActiveReports.Viewer;
using DataDynamics.ActiveReports.Document;

namespace DataDynamics.ActiveReports
{
	internal class PreviewForm : Form
	{
		private DataDynamics.ActiveReports.Viewer.Viewer viewer;
		private System.ComponentModel.Container components = null;

		public PreviewForm()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Layout is suspended while the viewer is configured and resumed at the end, so all
		/// settings apply in one pass. The viewer shows pages in a grid of 3 columns by 2 rows.
		/// </summary>
		private void InitializeComponent()
		{
			this.viewer = new DataDynamics.ActiveReports.Viewer.Viewer();
			this.SuspendLayout();
            //
            // viewer
            //
            this.viewer.BackColor = System.Drawing.SystemColors.Control;
            this.viewer.Dock = System.Windows.Forms.DockStyle.Fill;
            (this.viewer).DockPadding.All = 4;
            this.viewer.Location = new System.Drawing.Point(0, 0);
            this.viewer.Name = "viewer";
            this.viewer.ReportViewer.CurrentPage = 0;
            this.viewer.ReportViewer.MultiplePageCols = 3;
            this.viewer.ReportViewer.MultiplePageRows = 2;
            this.viewer.Size = new System.Drawing.Size(736, 485);
            this.viewer.TabIndex = 0;
            this.viewer.TableOfContents.Text = "Contents1";
            this.viewer.TableOfContents.Width = 200;
            this.viewer.Toolbar.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			//
			// PreviewForm
			//
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(736, 485);
            this.Controls.Add(this.viewer);
            this.Name = "PreviewForm";
            this.Text = "PreviewForm";
            this.ResumeLayout(false);
		}

		/// <summary>
		/// Reads and writes viewer.Document directly. The viewer exists because the constructor has
		/// already run InitializeComponent.
		/// </summary>
		internal Document.Document ReportDocument
		{
			get
			{
				return viewer.Document;
			}
			set
			{
				viewer.Document=value;
			}
		}
	}
}
