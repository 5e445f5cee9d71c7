using System;
using System.Drawing;
using System.Windows.Forms;
using DataDynamics.ActiveReports.Document;

namespace DataDynamics.ActiveReports.Viewer
{
	/// <summary>
	/// Shows a report document: a toolbar (previous / next page, page number, zoom), a table of
	/// contents listing the document's bookmarks, and the page view.
	/// </summary>
	public class Viewer : UserControl
	{
		private ReportView _view;
		private TreeView _toc;
		private ToolStrip _toolbar;
		private ToolStripLabel _pageLabel;

		public Viewer()
		{
			_view = new ReportView();
			_view.Dock = DockStyle.Fill;
			_view.PageChanged += new EventHandler(OnPageChanged);
			_toc = new TreeView();
			_toc.Dock = DockStyle.Left;
			_toc.Visible = false;
			_toc.AfterSelect += new TreeViewEventHandler(OnTocSelect);
			_toolbar = new ToolStrip();
			_toolbar.Dock = DockStyle.Top;
			_toolbar.Items.Add(new ToolStripButton("<", null, delegate { _view.CurrentPage--; }));
			_pageLabel = new ToolStripLabel();
			_toolbar.Items.Add(_pageLabel);
			_toolbar.Items.Add(new ToolStripButton(">", null, delegate { _view.CurrentPage++; }));
			_toolbar.Items.Add(new ToolStripSeparator());
			_toolbar.Items.Add(new ToolStripButton("-", null, delegate { _view.Zoom /= 1.25f; }));
			_toolbar.Items.Add(new ToolStripButton("+", null, delegate { _view.Zoom *= 1.25f; }));
			_toolbar.Items.Add(new ToolStripButton("#", null, delegate { _view.MultiplePages = !_view.MultiplePages; }));
			Controls.Add(_view);
			Controls.Add(_toc);
			Controls.Add(_toolbar);
			OnPageChanged(this, EventArgs.Empty);
		}

		/// <summary>The page view.</summary>
		public ReportView ReportViewer
		{
			get { return _view; }
		}

		/// <summary>The table of contents, one node per bookmark; hidden when there are none.</summary>
		public TreeView TableOfContents
		{
			get { return _toc; }
		}

		public ToolStrip Toolbar
		{
			get { return _toolbar; }
		}

		/// <summary>The document shown; setting it goes to the first page and rebuilds the contents.</summary>
		public DataDynamics.ActiveReports.Document.Document Document
		{
			get { return _view.Document; }
			set
			{
				_toc.Nodes.Clear();
				if (value != null)
				{
					for (int i = 0; i < value.Pages.Count; i++)
					{
						foreach (PageItem it in value.Pages[i].Items)
						{
							if (it.Kind == PageItemKind.Bookmark)
							{
								TreeNode node = _toc.Nodes.Add(it.Text);
								node.Tag = new object[] { i, it.Bounds.Y };
							}
						}
					}
				}
				_toc.Visible = _toc.Nodes.Count > 0;
				_view.Document = value;
			}
		}

		private void OnPageChanged(object sender, EventArgs e)
		{
			int count = _view.Document == null ? 0 : _view.Document.Pages.Count;
			_pageLabel.Text = count == 0 ? "0 / 0" : (_view.CurrentPage + 1) + " / " + count;
		}

		private void OnTocSelect(object sender, TreeViewEventArgs e)
		{
			object[] target = (object[])e.Node.Tag;
			_view.CurrentPage = (int)target[0];
			_view.ScrollToY((float)target[1]);
		}
	}

	/// <summary>
	/// Draws the current page of a document (or a grid of pages) on a dark background, scaled by
	/// Zoom, with scroll bars when it does not fit.
	/// </summary>
	public class ReportView : ScrollableControl
	{
		private const int Gap = 10;
		private DataDynamics.ActiveReports.Document.Document _document;
		private int _current;
		private int _cols = 1, _rows = 1;
		private bool _multiple;
		private float _zoom = 1f;
		private float _dpi = 96f;

		/// <summary>Raised when the current page or the document changes.</summary>
		public event EventHandler PageChanged;

		public ReportView()
		{
			AutoScroll = true;
			BackColor = Color.DimGray;
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
		}

		internal DataDynamics.ActiveReports.Document.Document Document
		{
			get { return _document; }
			set
			{
				_document = value;
				_current = 0;
				Changed();
			}
		}

		/// <summary>Zero-based index of the page shown, kept within the document's pages.</summary>
		public int CurrentPage
		{
			get { return _current; }
			set
			{
				int count = _document == null ? 0 : _document.Pages.Count;
				_current = Math.Max(0, Math.Min(value, count - 1));
				Changed();
			}
		}

		public int MultiplePageCols
		{
			get { return _cols; }
			set { _cols = Math.Max(1, value); Changed(); }
		}

		public int MultiplePageRows
		{
			get { return _rows; }
			set { _rows = Math.Max(1, value); Changed(); }
		}

		/// <summary>Shows MultiplePageCols x MultiplePageRows pages from the current one.</summary>
		public bool MultiplePages
		{
			get { return _multiple; }
			set { _multiple = value; Changed(); }
		}

		/// <summary>Scale of the page; 1 shows it at the screen's inch size.</summary>
		public float Zoom
		{
			get { return _zoom; }
			set { _zoom = Math.Max(0.1f, Math.Min(value, 10f)); Changed(); }
		}

		/// <summary>The page the view shows first, or null for an empty document.</summary>
		public Page Page
		{
			get { return _document == null || _document.Pages.Count == 0 ? null : _document.Pages[_current]; }
		}

		/// <summary>Scrolls so that page position y (inches) is at the top.</summary>
		internal void ScrollToY(float y)
		{
			AutoScrollPosition = new Point(-AutoScrollPosition.X, (int)(y * _dpi * _zoom));
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			using (Graphics g = CreateGraphics())
			{
				_dpi = g.DpiY;
			}
			Changed();
		}

		private void Changed()
		{
			Page p = Page;
			if (p != null)
			{
				float s = _dpi * _zoom;
				int cols = _multiple ? _cols : 1, rows = _multiple ? _rows : 1;
				AutoScrollMinSize = new Size((int)(p.Width * s + Gap) * cols + Gap, (int)(p.Height * s + Gap) * rows + Gap);
			}
			else
			{
				AutoScrollMinSize = Size.Empty;
			}
			Invalidate();
			if (PageChanged != null)
			{
				PageChanged(this, EventArgs.Empty);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (Page == null)
			{
				return;
			}
			float s = _dpi * _zoom;
			int cols = _multiple ? _cols : 1, rows = _multiple ? _rows : 1;
			float x0 = AutoScrollPosition.X + Gap, y0 = AutoScrollPosition.Y + Gap;
			for (int i = 0; i < cols * rows && _current + i < _document.Pages.Count; i++)
			{
				Page p = _document.Pages[_current + i];
				RectangleF r = new RectangleF(x0 + (i % cols) * (p.Width * s + Gap), y0 + (i / cols) * (p.Height * s + Gap), p.Width * s, p.Height * s);
				e.Graphics.FillRectangle(Brushes.White, r);
				p.Draw(e.Graphics, r);
			}
		}
	}
}
