using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;

using DataDynamics.ActiveReports.Chart;
using DataDynamics.ActiveReports.Design;
using DataDynamics.ActiveReports.Document;
using DataDynamics.ActiveReports.DataSources;
using DataDynamics.ActiveReports.InternalC;

namespace DataDynamics.ActiveReports
{
    /// <summary>
    /// Chart control in ActiveReports
    /// </summary>
	[ DefaultProperty( "Name" ), DesignerAttribute(
		 "DataDynamics.ActiveReports.Design.ReportChartDesigner, ActiveReports.Design3, Version=5.2.0835.1, Culture=neutral, PublicKeyToken=cc4967777c49a3ff",
		 typeof( System.ComponentModel.Design.IDesigner )
		), DefaultSizeAttribute( 3f, 1.75f ), ToolboxItem( true ) ]
    public sealed class ChartControl : ARControl, IPersistControl, IDesignableControl, IDisposable, ISupportInitialize
    {
		#region Fields
		private bool _disposed = false;
		private SharpGraph _chart;
		private string _query;
		private object _datasource;

		// Used for parameters on-demand loading.
		private string _currentQuery;
		private ParameterCollection _parameters;

		/// <summary>
		/// Raised when the chart marks itself dirty.
		/// </summary>
		[BrowsableAttribute( false ),
		 EditorBrowsable( EditorBrowsableState.Never )]
		public EventHandler SetDirtyFired;
		
		/// <summary>
		/// Whether the BeginInit EndInit pair have finished executing
		/// </summary>
		private bool _bInitialized = false;
		private ImageTypes _imageType;
		#endregion

		public ChartControl()
		{
			CreateGraph();
		}

        /// <summary>
        /// A visual action that can be performed on ChartControl control 
        /// </summary>
        public enum UIAction
        {
			/// <summary>
			/// Opens dialog to load Chart XML ( which includes Data Source if one connected )
			/// </summary>
			OpenXml = 2,

            /// <summary>
            /// Saves Chart XML ( which includes Data Source if one connected ) to the specified
            /// file
            /// </summary>
            SaveXml	= 3,
            
            /// <summary>
            /// Opens dialog with customization options.
            /// </summary>
            Customize = 6,
            
            /// <summary>
            /// Opens wizards with the main pages.
            /// </summary>
            Wizard = 7,
			
			/// <summary>
			/// Clears the chart
			/// </summary>
			Clear = 8
        }

        [EditorBrowsable( EditorBrowsableState.Never )]
        public void ExecuteAction( UIAction action )
        {
            // UIAction values are cast directly to UICommand, so each number must equal the
            // matching UICommand value.
            var c = (DataDynamics.ActiveReports.Chart.UICommand)action;
            _chart.DoCommand( c );
            _chart.Invalidate();
        }


        [EditorBrowsable( EditorBrowsableState.Never )]
        public void ExecuteAction( UIAction action, object designer )
        {
            var c = (DataDynamics.ActiveReports.Chart.UICommand)action;
            // ParentHost is set before a designer-driven command so that the command can reach
            // this control.
            this._chart.ParentHost = this;
            this._chart.DoCommand( c, designer );
            _chart.Invalidate();
        }

		#region DataSource

		/// <summary>
		/// Returns true when the query contains parameter markers.
		/// </summary>
		private static bool IsParameterized( string sql )
		{
			if ( sql == null )
			{
				return false;
			}
			// Any occurrence of "<%" counts as a parameter marker, including one inside a quoted
			// literal.
			if ( sql.IndexOf( "<%" ) != -1 )
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Parameters
		/// </summary>
		internal ParameterCollection Parameters
		{
			get
			{
				IDataSourceNamed ds = this.DataSource as IDataSourceNamed;

				// For named sources the parameter collection is keyed by the data source name and
				// rebuilt whenever the name changes. Without one, an empty collection is created
				// once and kept.
				string q = ds == null ? _currentQuery : ds.DataSourceName;
				if ( _parameters == null || q != _currentQuery )
				{
					_parameters = new ParameterCollection( this );
					if ( ds != null )
					{
						_parameters.ParseQuery( q );
						_currentQuery = q;
					}
				}
				return _parameters;
			}
		}
		/// <summary>
		/// creates a data object based on the current ChartControl parameters
		/// </summary>
		/// <returns>either a Command or an IDataObject</returns>
		private object BuildDataObject()
		{
			if ( _datasource == null )
			{
				return null;
			}

			// reportRoot is refreshed only when the control is sited. Otherwise the value it
			// already holds is passed to ParamQuery.Build.
			IComponent site = this;
			if ( site.Site != null )
			{
				reportRoot = site.Site.GetService( typeof( ActiveReport3 ) ) as ActiveReport3;
			}

			// if the datasource is ALREADY a command or dataTable or dataset, this could return invalid results.  
			if ( _datasource as OleDBDataSource != null )
			{
				OleDBDataSource ods = (OleDBDataSource)_datasource;
				// A source with both an empty connection string and empty SQL is not turned into a
				// command. The OleDBDataSource object itself is returned.
				if ( ods.ConnectionString.Length != 0 || ods.SQL.Length != 0 )
				{
					// The connection is not opened here. BuildDataTable opens it when the command
					// runs.
					System.Data.OleDb.OleDbConnection connect = new System.Data.OleDb.OleDbConnection();
					connect.ConnectionString = ods.ConnectionString;
					System.Data.OleDb.OleDbCommand com;
					if ( IsParameterized( ods.SQL ) )
					{
						string sql = ParamQuery.Build( (ActiveReport3)reportRoot, this.Parameters, ods.SQL, false );
						com = new System.Data.OleDb.OleDbCommand( sql, connect );
						// _query keeps the text actually sent, with parameters expanded.
						_query = sql;
					}
					else
					{
						com = new System.Data.OleDb.OleDbCommand( ods.SQL, connect );
						_query = ods.SQL;
					}
					return com;
				}
			}
			else if ( _datasource as SqlDBDataSource != null )
			{
				SqlDBDataSource sds = (SqlDBDataSource)_datasource;
				System.Data.SqlClient.SqlConnection connectsql =
					new System.Data.SqlClient.SqlConnection( sds.ConnectionString );
				System.Data.SqlClient.SqlCommand com;
				if ( IsParameterized( sds.SQL ) )
				{
					string sql = ParamQuery.Build( (ActiveReport3)reportRoot, this.Parameters, sds.SQL, false );
					com = new System.Data.SqlClient.SqlCommand( sql, connectsql );
					_query = sql;
				}
				else
				{
					com = new System.Data.SqlClient.SqlCommand( sds.SQL, connectsql );
					_query = sds.SQL;
				}
				return com;
			}
			else if ( this._datasource as XMLDataSource != null )
			{
				throw new NotImplementedException( "Chart Control does not support XML data sources" );
			}
			return _datasource;
		}

		/// <summary>
		/// Applies the data source to the chart.
		/// </summary>
		private void SetupDataSource()
		{
			// At design time the query is built and handed to the chart as a command. At run time
			// the data is read into a table by UpdateDataSource.
			bool d = IsDesignMode;
			if ( d )
			{// at design time, perform query
				object o = null;
				try
				{
					o = BuildDataObject();
				}
				catch ( Exception )
				{
					// A failure to build the data object, including the NotImplementedException
					// for XML sources, ends with the chart's data source cleared.
					;
				}
				if ( o == null )
				{
					_chart.DataSource = null;
					return ;
				}

				// OleDb and Sql sources produce a new command on each call, so for them this
				// assignment happens every time.
				if ( _chart.DataSource != o )
				{
					_chart.DataSource = o;
				}
			}
			else // this is in loading.  
			{
				UpdateDataSource();
			}

		}

		/// <summary>
		/// Gets a data object setup for serialization to XML
		/// either a dataobject or an ARDataSource
		/// </summary>
		/// <returns>the serializable datasource on success, null otherwise</returns>
		private object GetDataSourceToSerialize()
		{
			if ( this._datasource as IDbCommand != null )
			{
				System.Data.OleDb.OleDbCommand norm = this._datasource as System.Data.OleDb.OleDbCommand;
				if ( norm != null )
				{
					OleDBDataSource s = new OleDBDataSource();
					s.CommandTimeout = norm.CommandTimeout;
					s.ConnectionString = norm.Connection.ConnectionString;
					this._query = norm.CommandText;
					s.SQL = this._query;
					return s;
				}
				
				System.Data.SqlClient.SqlCommand sqlcommand = this._datasource as System.Data.SqlClient.SqlCommand;
				if ( sqlcommand != null )
				{
					SqlDBDataSource s = new SqlDBDataSource();
					s.CommandTimeout = sqlcommand.CommandTimeout;
					s.ConnectionString = sqlcommand.Connection.ConnectionString;
					this._query = sqlcommand.CommandText;
					s.SQL = this._query;
					return s;
				}
			}
			else if ( this._datasource as XMLDataSource != null )
			{
				return this._datasource;
			}
			return this._datasource;
		}

		/// <summary>
		/// Copies the values of the report's fields into the matching parameters.
		/// </summary>
		/// <returns>true when the parameter values were read</returns>
		private bool ReadQueryWithParameters()
		{
			if ( this.Parameters == null )
			{
				return false;
			}
			int count = this.Parameters.Count;
			if ( count <= 0 )
			{// no parameters to read
				return false;
			}

			// reportRoot must hold the ActiveReport3 whose Fields supply the parameter values.
			FieldCollection fields = ( (ActiveReport3)reportRoot ).Fields;
			if ( fields == null )
			{
				return false;
			}
			if ( fields.Count == 0 )
			{// no values available at all
				return false;
			}
			for ( int i = 0; i < count; i++ )
			{
				Parameter p = this._parameters[i];
				// Parameters are matched to fields by key. A parameter with no matching field
				// keeps its previous value, and a null field value becomes an empty string.
				int found = fields.IndexOf( p.Key );
				if ( found != -1 )
				{
					if ( fields[found].Value != null )
					{
						p.Value = fields[found].Value.ToString();
					}
					else
					{
						p.Value = "";
					}
				}
			}
			// True means values were read, even if no parameter found a matching field.
			return true;
		}

		/// <summary>
		/// Attempts to setup parameters as follows:
		/// Get query as string
		/// Get parameters and foreach match/change parameter string value
		/// Set query object with new sql
		/// </summary>
		private void SetupQueryWithParameters()
		{
			// if query is parameterized, process
			string query = null;
			object od = this._datasource;
			if ( od as OleDBDataSource != null )
			{
				query = ( (OleDBDataSource)od ).SQL;
			}
			if ( od as SqlDBDataSource != null )
			{
				query = ( (SqlDBDataSource)od ).SQL;
			}
			if ( od as IDbCommand != null )
			{
				System.Data.OleDb.OleDbCommand com = od as System.Data.OleDb.OleDbCommand;
				if ( com != null )
				{
					if ( query == null )
					{
						query = com.CommandText;
					}
					if ( query != null )
					{
						query = ParamQuery.Build( (ActiveReport3)reportRoot, this.Parameters, query, false );
					}
					if ( query != null )
					{
						// CommandText is overwritten with the expanded query, so the markers are
						// not kept on the command.
						com.CommandText = query;
					}
				}
				else // sqlCommand
				{
					System.Data.SqlClient.SqlCommand sqlcommand = od as System.Data.SqlClient.SqlCommand;
					if ( sqlcommand != null )
					{
						if ( query == null )
						{
							query = sqlcommand.CommandText;
						}
						if ( query != null )
						{
							query = ParamQuery.Build( (ActiveReport3)reportRoot, this.Parameters, query, false );
						}
						if ( query != null )
						{
							sqlcommand.CommandText = query;
						}
					}
				}
			}

		}
		/// <summary>
		/// Reads parameter values and refreshes the bound series.
		/// </summary>
		internal void UpdateData()
		{
			// The query is rebuilt and rerun only when parameter values were read.
			bool bnew = this.ReadQueryWithParameters();
			if ( bnew )
			{
				this.SetupQueryWithParameters();
				this.UpdateDataSource();
			}
		}
		#endregion

		#region Init
		internal void CreateGraph()
        {
			_chart = new SharpGraph();
			//I change the state IsDesignMode Here  
			_chart.ParentHost = this;
			// The graph shares this control's site, so designer services are found through the
			// same container.
			_chart.Site = ( (IComponent)this ).Site;
			_chart.IsDesignMode = this.IsDesignMode;
			_chart.SetDirtyFired += new EventHandler( OnSetDirty );
			// Series changes rebind data only at run time. Removing the handler before adding it
			// keeps a single subscription.
			if ( !_chart.IsDesignMode )
			{
				if ( _chart.Series != null )
				{
					_chart.Series.SeriesCollectionChangedHandler -= new XYValueChangedEventHandler( Series_SeriesCollectionChanged );
				}
				_chart.Series.SeriesCollectionChangedHandler += new XYValueChangedEventHandler( Series_SeriesCollectionChanged );
			}
        }      

		private SharpGraph Chart
		{
			get
			{
				if ( _chart == null )
				{
					CreateGraph();
				}
				return _chart;
			}
		}

		internal void OnSetDirty( object sender, EventArgs e )
		{
			if ( SetDirtyFired != null )
			{
				SetDirtyFired( sender, e );
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		public new void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( !_disposed )
			{
				if ( disposing )
				{
					if ( _chart != null )
					{
						//suppose it is a Hosted Design Time scenario
						IDesignerHost host = null;
						IComponent cur = this.reportRoot as IComponent;
						if ( cur != null )
						{
							if ( cur.Site != null )
							{
								//try get the service to check if it happens to be the Parent Host,
								//so it should be removed from Designersession by IDesignerHost
								host = cur.Site.GetService( typeof( IDesignerHost ) ) as IDesignerHost;
							}
						}
						if ( host != null )
						{
							//call IDesignerHost service DestroyComponent on SharpGraph, because SharpGraph is in there
							host.DestroyComponent( _chart );
						}
						else
						{
							_chart.Dispose();
							_chart = null;
						}
					}

					if ( _dictSeriesFieldMapping != null )
					{
						_dictSeriesFieldMapping.Clear();
						_dictSeriesFieldMapping = null;
					}
				}

				if ( _DataSourceChanged != null )
				{
					_DataSourceChanged -= new EventHandler( ActiveReportsChartControl_Executing );
				}

				base.Dispose( disposing );
			}
			_disposed = true;
		}
		#endregion

		#region Methods


		/// <summary>
		/// Create Default Chart for ChartControl
		/// </summary>
		[BrowsableAttribute( false )]
		public void CreateDefaultChart()
		{
			if ( _chart == null )
			{
				CreateGraph();
			}
			// The site is synced again before the command in case the control was sited after the
			// graph was created.
			_chart.Site = ( (IComponent)this ).Site;
			_chart.DoCommand( DataDynamics.ActiveReports.Chart.UICommand.CreateDefaultChart );
		}

		/// <summary>
		/// Create Default Chart for ChartControl
		/// </summary>
		[BrowsableAttribute( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public void CreateDefaultChart( Object parameters )
		{
			if ( _chart == null )
			{
				CreateGraph();
			}
			this._chart.ParentHost = this;
			this._chart.DoCommand( DataDynamics.ActiveReports.Chart.UICommand.CreateDefaultChart, parameters );
		}

		[BrowsableAttribute( false )]
		internal void PrepareDesign()
		{
		}

		/// <summary>
		/// Passes the values on to the first chart area.
		///</summary>
		internal void SetSeriesValues( double[] seriesA )
		{
			this.ValidateChartArea( 0, 0, 0, seriesA );
		}

		/// <summary>
		/// Looks up the chart area when its index is in range.
		///</summary>
		///<param name="whichChartArea">index of chart area that has data</param>
		///<param name="whichLayerIndex">index of layer inside chart area</param>
		///<param name="whichViewIndex">index of view inside layer</param>
		internal void ValidateChartArea( int whichChartArea, int whichLayerIndex, int whichViewIndex, double[] seriesA )
		{
			// An out-of-range index is ignored without an error.
			if ( whichChartArea >= 0 && whichChartArea < this.ChartAreas.Count )
			{
				ChartArea ca = this.ChartAreas[whichChartArea];
			}
		}

		/// <summary>
		/// Restart and reinitialize the control
		/// </summary>
		public void Restart()
		{
		}

		/// <summary>
		/// Loads ChartControl properties from XML
		/// </summary>
		/// <param name="filename">Full path and filename of XML file containing chart properties</param>
		public void Load( string filename )
		{
			//load from xml file
			XmlDocument xmlDoc = new XmlDocument();
			// With no resolver, external DTDs and entities referenced by the file are not fetched.
			xmlDoc.XmlResolver = null;
			xmlDoc.Load( filename );
			XmlElement root = xmlDoc.DocumentElement;
			_chart.ReadXml( root );
		}


		/// <summary>
		/// Saves ChartControl properties in XML format
		/// </summary>
		/// <param name="filename">Full path and filename of the file containing chart properties</param>
		public void Save( string filename )
		{
			XmlDocument xmlDoc = new XmlDocument();
			// Load accepts any root element. Save names the root SharpGraph.
			XmlElement root = xmlDoc.CreateElement( "SharpGraph" );
			xmlDoc.AppendChild( root );
			_chart.WriteXml( root );
			xmlDoc.Save( filename );
		}

        #endregion

        #region Properties
        /// <summary>
		/// Set/Get chart image type
		/// </summary>
		[ DefaultValueAttribute( typeof( ImageTypes ), "Metafile" ) ]
		public ImageTypes ImageType
		{
			set
			{
				if ( _imageType != value )
				{
					_imageType = value;
				}
			}
			get
			{
				return _imageType;
			}
		}
		/// <summary>
		/// Gets or sets whether the chart is drawn in black and white.
		/// </summary>
		[ DefaultValueAttribute( false ), Category( "Appearance" ), RefreshProperties( System.ComponentModel.RefreshProperties.All ) ]
		public bool BlackAndWhiteMode
		{
			set
			{
				if ( value )
				{
					_chart.DeviceMode = DataDynamics.ActiveReports.Chart.DeviceModes.BlackAndWhite;
				}
				else
				{
					_chart.DeviceMode = DataDynamics.ActiveReports.Chart.DeviceModes.Normal;
				}
			}
			get
			{
				bool bRet =
					( _chart.DeviceMode == DataDynamics.ActiveReports.Chart.DeviceModes.BlackAndWhite ) ? true : false;
				return bRet;
			}

		}

		#region Appearance Properties
		/// <summary>
		/// Gets or sets the chart background color.
		/// </summary>
		[DescriptionAttribute( "Chart background color" ),Category( "Appearance" ),RefreshProperties( System.ComponentModel.RefreshProperties.All ), Browsable(false)]
		internal System.Drawing.Color BackColor
		{
			get
			{
				return _chart.BackColor;
			}
			set
			{
				_chart.BackColor = value;
			}

		}

		[Browsable( false ), Category( "Appearance" ), DescriptionAttribute( "Chart background image" ), RefreshProperties( System.ComponentModel.RefreshProperties.All ), DefaultValueAttribute( typeof( Image ), "(Default)" )]
		internal Image BackgroundImage
		{
			get
			{
				return _chart.BackgroundImage;
			}
			set
			{
				_chart.BackgroundImage = value;
			}

		}

		/// <summary>
		/// Gets or sets the chart font.
		/// </summary>
		[DescriptionAttribute( "Chart font" ), Category( "Appearance" ), RefreshProperties( System.ComponentModel.RefreshProperties.All ), Browsable( false )]
		internal Font Font
		{
			get
			{
				return _chart.Font;
			}
			set
			{
				_chart.Font = value;
			}

		}

		/// <summary>
		/// Gets or sets the foreground color.
		/// </summary>
		[DescriptionAttribute( "Chart foreground color" ), Category( "Appearance" ), RefreshProperties( System.ComponentModel.RefreshProperties.All ), Browsable( false )]
		internal Color ForeColor
		{
			get
			{
				return _chart.ForeColor;
			}
			set
			{
				_chart.ForeColor = value;
			}
		}

		/// <summary>
		/// Gets or sets the text.
		/// </summary>
		[DescriptionAttribute( "Chart text" ), Category( "Appearance" ), RefreshProperties( System.ComponentModel.RefreshProperties.All ), Browsable( false )]
		internal String Text
		{
			get
			{
				return _chart.Text;
			}
			set
			{
				_chart.Text = value;
			}
		}

		/// <summary>
		/// Gets or sets the chart's right-to-left setting.
		/// </summary>
		[ DesignerSerializationVisibilityAttribute( DesignerSerializationVisibility.Hidden ), Category( "Appearance" ), Browsable( false ), RefreshProperties( System.ComponentModel.RefreshProperties.All)]
		public RightToLeft RightToLeft
		{
			get
			{
				return _chart.RightToLeft;
			}
			set
			{
				_chart.RightToLeft = value;
			}
		}

		/// <summary>
		/// Gets or sets the chart's input method editor mode.
		/// </summary>
		[BrowsableAttribute( false ), DesignerSerializationVisibilityAttribute( DesignerSerializationVisibility.Hidden ),
		 Category( "Appearance" ), RefreshProperties( System.ComponentModel.RefreshProperties.All )]
		public ImeMode ImeMode
		{
			get
			{
				return _chart.ImeMode;
			}
			set
			{
				_chart.ImeMode = value;
			}
		}

		/// <summary>        
		/// Gets/Sets backdrop.
		/// </summary>
		[ TypeConverter("DataDynamics.ActiveReports.ChartControl.Backdrop.Converter"), Category( "Chart" ), RefreshProperties( System.ComponentModel.RefreshProperties.All ), Editor( typeof( DataDynamics.ActiveReports.Chart.Styling.StyleEditor ), typeof( System.Drawing.Design.UITypeEditor ) ), DefaultValue( typeof( DataDynamics.ActiveReports.Chart.Graphics.Backdrop ), "(Default)" )]
		public DataDynamics.ActiveReports.Chart.Graphics.Backdrop Backdrop
		{
			get
			{
				return _chart.Backdrop;
			}
			set
			{
				// Values are copied into the chart's existing Backdrop, so the instance that was
				// passed in is not kept.
				_chart.Backdrop.CopyFrom( value );
			}
		}

		[ Category( "Chart" ), DefaultValue( typeof( DataDynamics.ActiveReports.Chart.Border ), "(Default)" ), RefreshProperties( System.ComponentModel.RefreshProperties.All ), TypeConverter( "DataDynamics.ActiveReports.Chart.Border.Converter, ActiveReports.Chart" ), Editor( typeof( DataDynamics.ActiveReports.Chart.Styling.StyleEditor ), typeof( System.Drawing.Design.UITypeEditor ) )]
		public DataDynamics.ActiveReports.Chart.Border ChartBorder
		{
			get
			{
				return _chart.Border;
			}
			set
			{
				// Border settings are copied one by one, so the chart keeps its own Border
				// instance.
				_chart.Border.Line.Color = value.Line.Color;
				_chart.Border.Line.Style = value.Line.Style;
				_chart.Border.Line.Weight = value.Line.Weight;
				_chart.Border.ShadowColor = value.ShadowColor;
				_chart.Border.ShadowWeight = value.ShadowWeight;
			}
		}

		[ Category( "Chart" ), RefreshProperties( System.ComponentModel.RefreshProperties.All ), TypeConverter( typeof( GridLayout.Converter ) ), DefaultValue( typeof( GridLayout ), "1; 1" )]
		public GridLayout GridLayout
		{
			get { return _chart.GridLayout; }
			set { _chart.GridLayout = value; }
		}

		/// <summary>
		/// Gets/Sets legends.
		/// </summary>
		[ TypeConverter( typeof( DataDynamics.ActiveReports.Chart.LegendsCollection ) ), DesignerSerializationVisibility( DesignerSerializationVisibility.Content ), Category( "Chart" ), RefreshProperties( System.ComponentModel.RefreshProperties.All ) ]
		public LegendsCollection Legends
		{
			get
			{
				return _chart.Legends;
			}
			// The setter discards the assigned value. With Content serialization the designer
			// fills the collection through the getter.
			set
			{
			}
		}

		/// <summary>
		/// Gets/Sets chart areas.
		/// </summary>
		[ TypeConverter( typeof( DataDynamics.ActiveReports.Chart.ChartAreasCollection ) ), DesignerSerializationVisibility( DesignerSerializationVisibility.Content ), Category( "Chart" ), RefreshProperties( System.ComponentModel.RefreshProperties.All ) ]
		public DataDynamics.ActiveReports.Chart.ChartAreasCollection ChartAreas
		{
			get
			{
				return _chart.ChartAreas;
			}
			set
			{
			}
		}
		#endregion

        #region Data Properties and Methods

		/// <summary>
		/// See Also: <see cref="DataDynamics.ActiveReports.Chart.Series"/>,<see cref="DataDynamics.ActiveReports.Chart.SeriesCollection"/> and <see cref="DataDynamics.ActiveReports.Chart.Base.ItemCollection"/>
		/// </summary>
		[TypeConverter(typeof(DataDynamics.ActiveReports.Chart.SeriesCollection))]
        [Category( "Chart" )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
        public SeriesCollection Series
        {
            get { return _chart.Series; }
			set
			{
			}
        }

		[ Category( "Chart" ), DesignerSerializationVisibility( DesignerSerializationVisibility.Content ), TypeConverter( typeof( DataDynamics.ActiveReports.Chart.TitlesCollection ) ), RefreshProperties( System.ComponentModel.RefreshProperties.All ) ]
		public TitlesCollection Titles
		{
			get
			{
				// Returns null when no graph exists, unlike the other chart properties.
				if ( _chart == null )
				{
					return null;
				}
				return _chart.Titles;
			}
			set
			{
			}
		}

        /// <summary>
        /// Set/Get whether automatic refresh is on
        /// </summary>
        [ RefreshProperties( System.ComponentModel.RefreshProperties.All ), Category( "Chart" ), DefaultValue( "false" ) ]
        public bool AutoRefresh
        {
            get
            {
                return _chart.AutoRefresh;
            }
            set
            {
                bool b = _chart.AutoRefresh;
				if ( b != value )
				{
					_chart.AutoRefresh = value;					
				}
			}
		}
		/// <summary>
		/// Gets or sets a <see cref="G:DataDynamics.ActiveReports.Chart.Palette" /> value that represents the color palette for the series.
		/// </summary>
		[ RefreshProperties( System.ComponentModel.RefreshProperties.All ), DefaultValue( typeof( DataDynamics.ActiveReports.Chart.ColorPalette ), "Default" ), Category( "Chart" ), TypeConverter( typeof( DataDynamics.ActiveReports.Chart.ColorPaletteTypeConverter ) ) ]
		public DataDynamics.ActiveReports.Chart.ColorPalette ColorPalette
		{
			get { return _chart.ColorPalette; }
			set
			{
				if ( _chart.ColorPalette != value )
				{
					_chart.ColorPalette = value;
				}
			}
		}

		/// <summary>
		/// Gets/Sets the options for the UI
		/// </summary>
		[ Category( "Chart" ), RefreshProperties( System.ComponentModel.RefreshProperties.All ), DefaultValue( typeof( DataDynamics.ActiveReports.Chart.UIOptions ), "None" ), TypeConverter( typeof( DataDynamics.ActiveReports.Chart.UIOptions ) ) ]
		public UIOptions UIOptions
		{
			get
			{
				return _chart.UIOptions;
			}
			set
			{
				if ( _chart.UIOptions != value )
				{
					_chart.UIOptions = value;
				}
			}
		}


		[ Category( "Chart" ), DefaultValue( typeof( Cursor ), "Default" ), Browsable( false ), TypeConverter( typeof( Cursor ) ), RefreshProperties( System.ComponentModel.RefreshProperties.All ), Description( "The cursor that appears when mouse passes over the control." ) ]
		internal Cursor Cursor
		{
			get
			{
				return _chart.Cursor;
			}
			set
			{
				if ( _chart.Cursor != value )
				{
					_chart.Cursor = value;
				}
			}
		}

		[ Category( "Chart" ), RefreshProperties( System.ComponentModel.RefreshProperties.All ), DefaultValue( typeof( DataDynamics.ActiveReports.Chart.DeviceModes ), "Normal" ), Browsable( false ) ]
		private DataDynamics.ActiveReports.Chart.DeviceModes DeviceMode
		{
			get
			{
				return _chart.DeviceMode;
			}
			set
			{
				_chart.DeviceMode = value;
			}
		}
		
		private EventHandler _DataSourceChanged;
		[Browsable( false )]
		public event EventHandler DataSourceChanged
		{
			// Synchronized add and remove lock on this instance.
			[MethodImpl( MethodImplOptions.Synchronized )]
			add
			{
				_DataSourceChanged += value;
			}
			[MethodImpl( MethodImplOptions.Synchronized )]
			remove
			{
				_DataSourceChanged -= value;
			} // event handler
		} // event property

        [TypeConverter( "DataDynamics.ActiveReports.Chart.SharpGraph.DataSourceConverter" ),
		Category( "Chart" ), DefaultValue( null )]
		public Object DataSource
		{
			get
			{
				return _datasource;
			}
			// The new value is stored before any checks. A null value clears the chart at once,
			// even during initialization. A non-null value is applied to the chart only after
			// EndInit has run.
			set
			{
				_datasource = value;
				if ( value == null )
				{
					_chart.DataSource = null;
					return ;
				}

				if ( _bInitialized )
				{
					SetupDataSource();
				}
			}
		}
		
		/// <summary>
		/// DataField need not be set for charts, since this is handled through the Chart Designer
		/// </summary>
		[BrowsableAttribute( false ),
		EditorBrowsable( EditorBrowsableState.Never ),
		DesignerSerializationVisibilityAttribute( DesignerSerializationVisibility.Hidden )]
		public override String DataField
		{
			get
			{
				return base.DataField;
			}
			set
			{
				base.DataField = value;
			}
		}
		#endregion
		#endregion

		#region Query Support
		private void ActiveReportsChartControl_Executing( object sender, EventArgs e )
		{
		}

		#endregion
		#region I/O and Copy/Paste

		#region Read/Write Data Source
		/// <summary>
		/// Stores the datasource for persistent purposes
		/// </summary>
		/// <param name="controlNode">the base node to attach DataSources information to</param>
		private void AttachXmlDataSource( XmlElement controlNode )
		{
			if ( DataSource == null )
			{
				return;
			}
			XmlDocument doc = controlNode.OwnerDocument;

			// The DataSources element is appended even when the source has no persistable type, in
			// which case it stays empty.
			XmlElement dsNode = doc.CreateElement( "DataSources" );
			controlNode.AppendChild( dsNode );

			object co = GetDataSourceToSerialize();
			if ( co as OleDBDataSource != null )
			{
				OleDBDataSource ds = (OleDBDataSource)co;
				ds.WriteLayoutXml( doc, dsNode );				
			}
			else if ( co as XMLDataSource != null )
			{
				XMLDataSource ds = (XMLDataSource)co;
				ds.WriteLayout( doc, dsNode );				
			}
			else if ( co as SqlDBDataSource != null )
			{
				SqlDBDataSource ds = (SqlDBDataSource)co;
				ds.WriteLayoutXml( doc, dsNode );				
			}
		}
		private void ReadXmlDataSources( XmlNode node )
		{
			// Only the first child is examined. Its name must match what the data source classes
			// write, or the element is ignored.
			if ( node.ChildNodes.Count == 0 )
			{
				return ;
			}
			XmlNode child = node.ChildNodes[0];
			if ( child.Name == "OleDbDataSource" )
			{
				OleDBDataSource ds = new OleDBDataSource();
				ds.ReadLayoutXml( child );
				// Assignment goes through the DataSource setter, so the source is applied to the
				// chart only after EndInit.
				this.DataSource = ds;
				return ;
			}
			else if ( child.Name == "XmlDataSource" )
			{
				XMLDataSource ds = new XMLDataSource();
				ds.ReadLayout( child );
				this.DataSource = ds;
				return ;
			}
			else if ( child.Name == "SqlDbDataSource" )
			{
				SqlDBDataSource ds = new SqlDBDataSource();
				ds.ReadLayoutXml( child );
				this.DataSource = ds;
			}
		}
		#endregion

		#region Persistence
		/// <summary>
		/// Write out to XML
		/// </summary>
		/// <param name="controlNode"></param>
		/// <returns></returns>
		bool IPersistControl.WriteXml( System.Xml.XmlElement controlNode )
		{
			if ( _chart == null )
			{
				CreateGraph();
			}

            // The write order is attributes, bounds, chart, data source, image type. ReadXml finds
            // the DataSources element by name, so only the chart's own reader depends on this
            // order.
            XmlAttributeWriter.WriteAttribute(controlNode, "Type", "AR.ChartControl");

			// 1. write all related ARControl properties
			WriteXmlAttributes( controlNode );
            
			// 2. write Dimensions
            XmlAttributeWriter.WriteBounds(controlNode, location, size);

			// 3. write chart-related attributes
			_chart.WriteXml( controlNode );
			AttachXmlDataSource( controlNode );
            
			// 4. Write out the image type
            XmlAttributeWriter.WriteAttribute(controlNode, "ImageType", (int)_imageType);

			return true;
		}

		/// <summary>
		/// read control properties in
		/// </summary>
		bool IPersistControl.ReadXml( System.Xml.XmlNode controlNode )
		{
			IComponentChangeService svcChangeNotify = null;
			if ( ( (IComponent)this ).Site != null )
			{
				svcChangeNotify = ( (IComponent)this ).Site.GetService( typeof( IComponentChangeService ) ) as IComponentChangeService;
			}
			// notify of changing
			if ( svcChangeNotify != null )
			{
				svcChangeNotify.OnComponentChanging( this, null );
			}
			if ( _chart == null )
			{
				CreateGraph();
			}
			// If the base attributes fail to read, the chart, data source and image type are not
			// read at all.
			bool bRet = ReadXmlAttributes( controlNode );
			if ( !bRet )
			{
				// notify of change
				if ( svcChangeNotify != null )
				{
					// OnComponentChanged is raised on the early return as well, so every
					// OnComponentChanging is paired with a changed notification.
					svcChangeNotify.OnComponentChanged( this, null, null, null );
				}
				return false;
			}
			System.Xml.XmlElement controlElm = controlNode as System.Xml.XmlElement;
			_chart.ReadXml( controlElm );
			// Set data source if any
			XmlNode n = controlNode[ "DataSources" ];
			if ( n != null )
			{
				ReadXmlDataSources( n );
			}

			// If the ImageType attribute is absent, v stays 0 and that enum value is used.
			int v = 0;
            XmlAttributeReader.ReadAttribute(controlNode, "ImageType", ref v);
			_imageType = (ImageTypes)v;
            
			// notify of change
			if ( svcChangeNotify != null )
			{
				svcChangeNotify.OnComponentChanged( this, null, null, null );
			}
			return true;
		}
		#endregion

		#region IBinaryPersist
		/// <summary>
		/// QuickSave and QuickLoad must keep the same order: base control data, chart, data source
		/// block, then the image type as an Int32. Adding, dropping or reordering any step breaks
		/// reading of every saved layout.
		/// </summary>
		void IDesignableControl.QuickSave( BinaryWriter binWriter )
		{
			WriteBinary( binWriter );
			_chart.QuickSave( binWriter );
			//write datasource information
			AttachBinaryDataSource( binWriter );
			
			//write image type
			binWriter.Write( (int)_imageType );
		}

		void IDesignableControl.QuickLoad( BinaryReader binReader )
		{
			CreateGraph();
			ReadBinary( binReader );
			_chart.QuickLoad( binReader );
			// read datasource
			ReadBinaryDataSource( binReader );
			_imageType = (ImageTypes)binReader.ReadInt32();
		}
		private void AttachBinaryDataSource( BinaryWriter binWriter )
		{
			// The data source travels in the binary stream as length-prefixed XML. The wrapper
			// root and the DataSources element added inside it give
			// DataSources/DataSources/<source>. With no data source only the empty root is
			// written.
			XmlDocument doc = new XmlDocument();

			XmlElement dsNode = doc.CreateElement( "DataSources" );
			doc.AppendChild( dsNode );

			AttachXmlDataSource( dsNode );

			MemoryStream ms = new MemoryStream();
			doc.Save( ms );
			byte[] buf;
			buf = ms.ToArray();
			int len = buf.Length;
			binWriter.Write( len );
			binWriter.Write( buf );
		}
		private void ReadBinaryDataSource( BinaryReader binReader )
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			// The Int32 length must match the byte count written by AttachBinaryDataSource, or the
			// reads that follow start at the wrong offset.
			int len = binReader.ReadInt32();
			byte[] buf = binReader.ReadBytes( len );
			MemoryStream ms = new MemoryStream( buf );
			doc.Load( ms );
			// FirstChild here is the wrapper root, and its first child is the inner DataSources
			// element. ReadXmlDataSources then reads that element's first child.
			XmlNode root = doc.FirstChild; //should be dsNode
			XmlElement rootElm = root as XmlElement;
			if ( rootElm != null && rootElm.FirstChild != null )
			{
				ReadXmlDataSources( rootElm.FirstChild ); //the one after dsNode
			}
		}

		#endregion
		#region Render
		void IDesignableControl.Draw( IARControlSite controlSite, GraphicsCache cache, PointF offsetP )
		{
			_chart.IsDesignMode = IsDesignMode;
			Graphics g = cache.Graphics;
			RectangleF ctrlBnds = new RectangleF( location, size );
			ctrlBnds.Offset( offsetP );
			controlSite.ToDeviceF( ctrlBnds );
			Rectangle ctrlR = controlSite.ToDevice( ctrlBnds );

			// The clip and graphics state are saved so that the IntersectClip below does not leak
			// into later controls drawn on the same Graphics.
			GraphicsState saveGS = g.Save();
			Region oldClip = g.Clip.Clone();
			g.IntersectClip( ctrlR );

            // Paint the background color
			if ( _chart.BackColor != Color.Empty && _chart.BackColor != Color.Transparent )
			{
                using (SolidBrush sb = new SolidBrush(_chart.BackColor))
                    g.FillRectangle(sb, ctrlR); 
			}

			// Create a Bitmap and a Graphics for double-buffering
			Bitmap bmap = new Bitmap( ctrlR.Width, ctrlR.Height, g );
			Graphics bg = Graphics.FromImage( bmap );
			RectangleF rCtrlR = ctrlR;
			// Adjust to offset (0,0) so drawing on the buffer
			// is relative to the shifted graphics
			rCtrlR.Offset( -ctrlR.X, -ctrlR.Y );
			// Control only draws within this rectangle to Bitmap
			DrawChart( bg, Rectangle.Round( rCtrlR ), Rectangle.Round( rCtrlR ) );
			bg.Dispose();

			// Draw the Bitmap on the device
			g.DrawImage( bmap, ctrlR );
			bmap.Dispose();
            bg = null; bmap = null;

			// The clip is restored before the saved state, and the cloned region is disposed only
			// after it is no longer in use.
			g.Clip = oldClip;
			g.Restore( saveGS );
			oldClip.Dispose();
		}

		/// <summary>
		/// Draw out the chart based on input rectangle
		/// </summary>
		/// <param name="graphics">graphics used to draw</param>
		/// <param name="rectangle">area to draw this control</param>
		private void DrawChart( Graphics graphics, Rectangle rectangle, Rectangle clipRect )
		{
			GraphicsState state = null;
			try
			{
				state = graphics.Save();
				// Set the clip region
				graphics.IntersectClip( clipRect );
				_chart.DrawContent( graphics, rectangle );
			}
			finally
			{
				if ( state != null )
				{
					graphics.Restore( state );
				}
			}
		}

		private bool IsDesignMode
		{
			get
			{
				// An unsited control is never in design mode.
				IComponent component = this;
				if ( component.Site == null )
				{
					return false;
				}
				return component.Site.DesignMode;
			}
		}

		void IDesignableControl.Render( GraphicsCache cache, DataDynamics.ActiveReports.Document.Page page, PointF pageOffset, float startPos, float endPos )
		{
			// Create a bitmap. This mimics the rendering from IDesignableControl.Draw
			_chart.IsDesignMode = this.IsDesignMode;

			// Calculate my size according to the resolution.
			Graphics graphicsScr = Graphics.FromHwnd( IntPtr.Zero );
			// size is multiplied by screen DPI, so it is taken in inches. At 96 dpi the default 3
			// x 1.75 control becomes 288 x 168 pixels.
			float xdpi = graphicsScr.DpiX;
			float ydpi = graphicsScr.DpiY;
			float w = size.Width * xdpi;
			float h = size.Height * ydpi;

			Image iMG = null;
			RectangleF r = RectangleF.Empty;
			r.Width = w;
			r.Height = h;
			page.ControlInfoBegin( DataDynamics.ActiveReports.Document.ControlType.ChartControl, this.Name, new RectangleF( Location.X + pageOffset.X, Location.Y + pageOffset.Y, size.Width, size.Height ) );

			// Only Metafile and PNG create an image here. Any other value leaves iMG null.
			switch ( _imageType )
			{
				case ImageTypes.Metafile :
					// The screen HDC is needed only as the reference device for the metafile. It
					// is released at once, before the screen Graphics is disposed.
					IntPtr graphicsScrHdc = graphicsScr.GetHdc();
					iMG = new System.Drawing.Imaging.Metafile( graphicsScrHdc, r, MetafileFrameUnit.Pixel, EmfType.EmfPlusDual );
					graphicsScr.ReleaseHdc( graphicsScrHdc );
					break;
				case ImageTypes.PNG :
					iMG = new Bitmap( (int)w, (int)h );
					break;
			}
			graphicsScr.Dispose();

			Graphics g = Graphics.FromImage( iMG );
            
			// Paint the background color
			if ( _chart.BackColor != Color.Empty && _chart.BackColor != Color.Transparent )
			{
				// The background is filled on the page in page units, so it lies behind the chart
				// image rather than inside it.
				page.BackColor = _chart.BackColor;
				page.FillRect( Location.X + pageOffset.X, Location.Y + pageOffset.Y, size.Width, size.Height );
			}

			Rectangle r2 = Rectangle.Round( r );
			DrawChart( g, Rectangle.Round( r ), r2 );

			g.Dispose();
                       
			// The image is placed at the control's page size whatever its pixel size, so higher
			// DPI gives a finer image, not a larger one.
			page.DrawImage( iMG, pageOffset.X + location.X, pageOffset.Y + location.Y, size.Width, size.Height );
		}
		#endregion

		#region Real-Time Rendering
		/// <summary>
		/// Updates ChartAreas bound to Datasource, if one is connected.
		/// updates X, Y combinations for all Series bound to Datasource
		/// </summary>
		internal void UpdateDataSource()
		{
			object d = GetDataObject();
			if ( d == null )
			{
				return ;
			}
			int count = _chart.Series.Count;
			
			for ( int i = 0; i < count; i++ )
			{
				Series s = 	_chart.Series[ i ];
				if ( s != null )
				{
					// A series is rebound only when at least one value member is set. Its points
					// are cleared first, so rebinding replaces the old points.
					if ( s.ValueMembersY == null && s.ValueMemberX == null )
					{
						continue;
					}
					// skip series whose value members are both empty
					if ( s.ValueMembersY != null && s.ValueMembersY.Length == 0 && s.ValueMemberX != null && s.ValueMemberX.Length == 0 )
					{
						continue;
					}
					if ( s.ValueMembersY != null || s.ValueMemberX != null )
					{
						s.Points.Clear();
						s.Points.DataBindXY( d, s.ValueMemberX, d, s.ValueMembersY );
					}
				}
			} // end foreach series
		}

		/// <summary>
		/// Maps a value member name to its column index, or to -1 when no column matches.
		/// </summary>
		Hashtable _dictSeriesFieldMapping;

		/// <summary>
		/// Builds a holding structure (_dictSeriesFieldMapping) that maps the relationship
		/// between Series' X,Y values and Data Fields.  The index in this hashtable refers
		/// to the index in the command or dataTable, so the table itself is not required
		/// to reference this table.  
		/// 
		/// This only needs to be recalculated when the X,X updates apply.
		/// </summary>
		/// <param name="reader">usually OleDbDataReader or OleDbCommand</param>
		private void UpdateStructures( object reader )
		{
			if ( _dictSeriesFieldMapping == null )
			{
				_dictSeriesFieldMapping = new Hashtable();
			}
			_dictSeriesFieldMapping.Clear();

			int count = _chart.Series.Count;
			if ( count == 0 )
			{
				return ;
			}
			if ( reader == null )
			{
				return ;
			}

			//get schema of the reader
			int nfields = 0; 
			DataTable schemaTable = null;
			if ( reader as IDataReader != null )
			{
				schemaTable = ( (IDataReader)reader ).GetSchemaTable();
				nfields = ( (IDataRecord)( (IDataReader)reader ) ).FieldCount;
			}
			else if ( reader as DataView != null )
			{
				schemaTable = ( (DataView)reader ).Table;
				nfields = ( (DataView)reader ).Table.Columns.Count;
			}
			else if ( reader as DataTable != null )
			{
				schemaTable = (DataTable)reader;
				nfields = ( (DataTable)reader ).Columns.Count;
			}
			else if ( reader as DataRow[] != null )
			{
				if ( ( (DataRow[])reader ).Length != 0 )
				{
					schemaTable = ( (DataRow[])reader )[ 0 ].Table;
					nfields = ( (DataRow[])reader )[ 0 ].Table.Columns.Count;
				}
			}
			else if ( reader as DataSet != null )
			{
				// Only the first table of a DataSet is used.
				schemaTable = ( (DataSet)reader ).Tables[ 0 ];
				nfields = ( (DataSet)reader ).Tables[ 0 ].Columns.Count;
			}
			if ( schemaTable == null )
			{
				return ;
			}

			//setup _dictSeriesFieldMapping
			int i;
			Series s;
			for ( i = 0; i < count; i++ )
			{
				s = _chart.Series[ i ];
				if ( s == null )
				{
					// A null series ends the mapping early, so later series get no entries.
					return ;
				}
				if ( s.ValueMembersY != null )
				{
					if ( !_dictSeriesFieldMapping.Contains( s.ValueMembersY ) )
					{
						// Each member name starts at -1, meaning no matching column yet. Duplicate
						// names across series share a single entry.
						_dictSeriesFieldMapping[ s.ValueMembersY ] = -1;
					}
				}
				if ( s.ValueMemberX != null )
				{
					if ( !_dictSeriesFieldMapping.Contains( s.ValueMemberX ) )
					{
						_dictSeriesFieldMapping[ s.ValueMemberX ] = -1;
					}
				}
			}
			int ModeRows = -1;
			// Positional name lookup is used only when the schema table has at least one row per
			// field, as a GetSchemaTable result does. For example, a reader with 3 fields gives 3
			// schema rows, and row 2's ColumnName names field 2.
			if ( schemaTable.Rows.Count >= nfields )
			{
				ModeRows = schemaTable.Columns.IndexOf( "ColumnName" );
			}
			for ( int row = 0; row < nfields; ++row )
			{
				if ( ModeRows != -1 )
				{
					string name = schemaTable.Rows[ row ].ItemArray.GetValue( ModeRows ).ToString();
					if ( name != null )
					{
						// Only entries still at -1 are filled, so when two fields share a name the
						// first one wins.
						if ( _dictSeriesFieldMapping.Contains( name ) && ( (int)_dictSeriesFieldMapping[ name ] == -1 ) )
						{
							_dictSeriesFieldMapping[ name ] = row;
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets the data the series are bound to; commands are run into a table.
		/// </summary>
		private object GetDataObject()
		{
			// A command is always run into a DataTable, so series bind to a filled table and never
			// to a live command.
			object src = BuildDataObject();
			if ( src as IDbCommand != null )
			{
				return BuildDataTable( ( src as IDbCommand ) );
			}
			object save = GetDataSourceToSerialize();
			if ( save as IDbCommand != null )
			{
				// GetDataSourceToSerialize turns OleDb and Sql commands into descriptors. A
				// command of any other provider comes back unchanged and is run here.
				return BuildDataTable( ( save as IDbCommand ) );
			}
			return save;
		}

		/// <summary>
		/// Given a command, return the datatable associated with it.
		/// </summary>
		private DataTable BuildDataTable( IDbCommand src )
		{
			IDbCommand cmd = null;
			IDataReader reader = null;
			try
			{
				cmd = src;
				// The connection is opened only if it is closed. On success it is closed again in
				// finally, because the reader is still open at that point.
				if ( cmd.Connection.State != ConnectionState.Open )
				{
					cmd.Connection.Open();
				}
				reader = cmd.ExecuteReader();
				ReaderDataAdapter dataBuilder = new ReaderDataAdapter();
				DataTable table = new DataTable();
				// Invariant culture keeps the table's string comparisons independent of the thread
				// culture.
				table.Locale = System.Globalization.CultureInfo.InvariantCulture;
				dataBuilder.FillFromReader( table, reader );
				return table;
			}
			catch ( Exception /*ex*/ )
			{
				try
				{
					if ( reader != null )
					{
						reader.Close();
					}
					cmd.Connection.Close();
				}
				catch ( Exception /*exep*/ )
				{
					;
				} // ignore
			}
			finally
			{
				try
				{
					if ( reader != null && !reader.IsClosed )
					{
						reader.Close();
						cmd.Connection.Close();
					}
				}
				catch ( Exception /*exep*/ )
				{
					;
				} // ignore
			}
			return null;
		}

		internal bool IsGraphDatasourceNull
		{
			get
			{
				return _chart.DataSource == null;
			}

		}
		#endregion
		#endregion

		bool IDesignableControl.CanCut(float pos)
		{
			return false;
		}

		bool IDesignableControl.CalcCut(ref float pos)
		{
			pos = 0f;
			return true;
		}

		bool IDesignableControl.SupportsFlexSize()
		{
			return true;
		}

		/// <summary>
		/// Rebinds a series when one of its value members changes.
		/// </summary>
		private void Series_SeriesCollectionChanged( object sender, XYVAlueChangedEventArgs e )
		{
			object d = GetDataObject();
			if ( d == null )
			{
				return ;
			}
			Series s = sender as Series;
			if ( s == null )
			{
				return;
			}
			// Unchanged values and a null new value are ignored. Every other change reruns the
			// query through GetDataObject.
			if ( e.OldValue == e.NewValue )
			{
				return ;
			}
			if ( e.NewValue == null )
			{
				return ;
			}

			if ( e.PropertyName == "ValueMemberX" )
			{
				s.Points.Clear();
				s.Points.DataBindXY( d, s.ValueMemberX, d, s.ValueMembersY );
			}
			else if ( e.PropertyName == "ValueMembersY" )
			{
				// An empty Y member list leaves the current points as they are.
				if ( e.NewValue.Length == 0 )
				{
					return ;
				}
				s.Points.Clear();
				s.Points.DataBindXY( d, s.ValueMemberX, d, s.ValueMembersY );
			}
		}

		/// <summary>
		/// Initializes the Control as a whole when the datasource is intended to be populated at design time  
		/// in InitializeComponents()
		/// 
		/// This method should not assume that InitializeComponents() is called.  However, when it is 
		/// available the Control will be setup correctly and control properties needed for DataSource will
		/// be available
		/// </summary>
		public void BeginInit()
		{
			// Resetting the flag defers data source application until EndInit, so
			// InitializeComponent can set properties in any order.
			_bInitialized = false;
		}

		/// <summary>
		/// Completes the application of the DataSource.  This should be executed when 
		/// InitializeComponents Has Finished executing.
		/// </summary>
		public void EndInit()
		{
			// EndInit applies the data source once per BeginInit/EndInit pair. A DataSource
			// assigned before the first EndInit is not applied until then.
			if ( !_bInitialized )
			{
				_bInitialized = true;
				SetupDataSource();
			}
		}
	}
}
