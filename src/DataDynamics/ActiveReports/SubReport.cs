/*
 * Provides a report control that embeds another report, with grow and shrink flags, the embedded
 * report's name and the report instance itself. The name and flags are saved to XML and read back
 * with defaults restored first, while the quick binary save only carries base-class state. An XML
 * node list can wait in pendingNodes until a report is assigned; the Report setter then hands it
 * to the report's data source. The control owns the report it holds and disposes it with itself.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using DataDynamics.ActiveReports.Design;
using DataDynamics.ActiveReports.DataSources;
using System.Collections;
using System.IO;
using DataDynamics.ActiveReports.Document;
using DataDynamics.ActiveReports.InternalC;

namespace DataDynamics.ActiveReports
{
    #region Class SubReport

    /// <summary>
    /// The SubReport control allows you to display a complete report within another report.
    /// </summary>
    [DefaultSize(3, 1)]
    [ToolboxItem(true)]
    [DefaultProperty("ReportName")]
    public sealed class SubReport
        : ARControl, IPersistControl, IDesignableControl
    {
        #region Construction/Destruction

        /// <summary>
        /// Defaults are grow and shrink enabled, no report and a 3 by 1 size, matching the
        /// DefaultSize attribute; the size is written straight to the backing field.
        /// </summary>
        public SubReport()
        {
            _disposed = false;
            growEnabled = true;
            _canShrink = true;
            _reportName = null;
            _report = null;
            _closeBorder = false;
            _bookmarkProperties = new Hashtable();

            size = System.Drawing.SizeF.Empty;
            size.Width = 3;
            size.Height = 1;
        }
        private bool _disposed;
        internal bool growEnabled;
        private bool _canShrink;
        private String _reportName;
        private ActiveReport3 _report;
        private bool _closeBorder;
        private Hashtable _bookmarkProperties;

        #endregion
        
        /// <summary>
        /// Disposes of the object.
        /// </summary>
        /// <param name="disposing">A Boolean indication of whether this object is disposing.</param>
        protected override void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing, so the embedded report and the
            // base class are disposed at most once.
            if (_disposed == false)
            {
                if (disposing)
                {
                    // The report is released only on the disposing path; afterwards Report returns
                    // null.
                    if (_report != null)
                    {
                        _report.Dispose();
                        _report = null;
                    }
                }

                base.Dispose(disposing);

                _disposed = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the control can grow.
        /// </summary>
        /// <value>A value that indicates whether the control can grow.</value>
        [Category("Behavior")]
        [DefaultValue(true)]
        public bool CanGrow
        {
            get { return growEnabled; }
            set { growEnabled = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the control can shrink
        /// </summary>
        /// <value>A value that indicates whether the control can shrink.</value>
        [Category("Behavior")]
        [DefaultValue(true)]
        public bool CanShrink
        {
            get { return _canShrink; }
            set { _canShrink = value; }
        }

        /// <summary>
        /// Gets or sets the name of the report this control embeds.
        /// </summary>
        /// <value>A string value specifying the name of the report to be embedded.</value>
        [Localizable(true)]
        [Category("Data")]
        [DefaultValue(null)]
        public string ReportName
        {
            get { return _reportName; }
            set { _reportName = value; }
        }

        [Category("Data")]
        [Browsable(false)]
        public ActiveReport3 Report
        {
            get { return _report; }
            set
            {
                _report = value;
                // Pending nodes are applied only once both they and the report are non-null, so
                // setting Report to null keeps them waiting for a later report.
                if (pendingNodes != null && _report != null)
                {
                    if (pendingNodes is XmlNodeList)
                    {
                        // A report with no data source gets a new XMLDataSource. An existing data
                        // source must already be an XMLDataSource, or the cast below throws.
                        if (_report.DataSource == null)
                            _report.DataSource = new XMLDataSource();
                        ((XMLDataSource)_report.DataSource).NodeList = (XmlNodeList)pendingNodes;
                    }
                    // Cleared whatever its type, so a pending value that is not an XmlNodeList is
                    // dropped without being applied.
                    pendingNodes = null;
                }
            }
        }

        [Browsable(false)]
        public bool CloseBorder
        {
            get { return _closeBorder; }
            set { _closeBorder = value; }
        }

        #region IPersistControl

        bool IPersistControl.WriteXml(XmlElement controlNode)
        {
            XmlAttributeWriter.WriteString(controlNode, "Type", "AR.Subreport");

            WriteXmlAttributes(controlNode);

            XmlAttributeWriter.WriteBounds(controlNode, location, size);

            // Only non-default values are written: CanGrow and CanShrink only when false,
            // ReportName only when set. ReadXml resets to these same defaults before reading.
            if (!growEnabled)
                XmlAttributeWriter.WriteBool(controlNode, "CanGrow", false);

            if (!_canShrink)
                XmlAttributeWriter.WriteBool(controlNode, "CanShrink", false);

            if (_reportName != null)
                XmlAttributeWriter.WriteString(controlNode, "ReportName", _reportName);

            return true;
        }

        bool IPersistControl.ReadXml(XmlNode controlNode)
        {
            System.ComponentModel.Design.IComponentChangeService changeSvc = null;

            if (((IComponent)this).Site != null)
                changeSvc = ((IComponent)this).Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;

            // The changing and changed notifications bracket the whole read so a designer sees one
            // change. The failure path below still raises OnComponentChanged to balance this call.
            if (changeSvc != null)
                changeSvc.OnComponentChanging(this, null);

            if (!ReadXmlAttributes(controlNode))
            {
                if (changeSvc != null)
                    changeSvc.OnComponentChanged(this, null, null, null);
                return false;
            }
            // Each field is reset to the default that WriteXml leaves out, then passed by
            // reference to the reader, so a missing attribute yields the default.
            growEnabled = true;
            XmlAttributeReader.ReadBool(controlNode, "CanGrow", ref growEnabled);
            _canShrink = true;
            XmlAttributeReader.ReadBool(controlNode, "CanShrink", ref _canShrink);
            _reportName = null;
            XmlAttributeReader.ReadString(controlNode, "ReportName", ref _reportName);

            if (changeSvc != null)
                changeSvc.OnComponentChanged(this, null, null, null);

            return true;
        }

        #endregion

        /// <summary>
        /// Holds data waiting for an embedded report; the Report setter consumes it.
        /// </summary>
        internal object pendingNodes;
        RectangleF tempBounds;

        /// <summary>
        /// Stores the current bounds so GetCachedHeight returns the height as of the last call;
        /// before any call the cached height is zero.
        /// </summary>
        internal void CacheBounds()
        {
            tempBounds = GetBounds();
        }

        internal float GetCachedHeight()
        {
            return tempBounds.Height;
        }

        #region IDesignableControl

        void IDesignableControl.QuickSave(BinaryWriter binWriter)
        {
            // Only base-class state goes through the binary stream, and QuickLoad reads it back
            // with ReadBinary, so the two must stay in step.
            WriteBinary(binWriter);
        }

        void IDesignableControl.QuickLoad(BinaryReader binReader)
        {
            ReadBinary(binReader);
        }
        #endregion
    }
    #endregion
}
