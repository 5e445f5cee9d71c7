namespace DataDynamics.ActiveReports.DataSources
{
	using System;
	using System.Xml;
	/// <summary>
	/// Object fed to the ReportDataSource when binding to a DbDataReader
	/// compliant object (OleDbCommand, SqlCommand, etc...).
	/// </summary>
	[System.ComponentModel.TypeConverter("DataDynamics.ActiveReports.Design.OleDBDataSourceTypeConverter, ActiveReports.Design3, Version=5.2.0835.1, Culture=neutral, PublicKeyToken=cc4967777c49a3ff")]
    public class OleDBDataSource : IDataSourceNamed
	{
		private string m_ConnectionString;
		private string m_SQL;
		/// <summary>
		/// The command timeout is in seconds. The default of 30 must match the DefaultValue
		/// attribute and the check in WriteLayoutXml.
		/// </summary>
		private int m_CommandTimeout = 30;

        /// <summary>
        /// Constructs an OleDBDataSource from a connection string and sql statement.
        /// </summary>
        /// <param name="connectionString">The connection string</param>
        /// <param name="sql">The SQL statement</param>
        /// <param name="timeout">Command timeout for command execution</param>
		public OleDBDataSource(string connectionString,string sql,int timeout)
		{
			this.m_ConnectionString = connectionString;
			this.m_SQL = sql;
            this.m_CommandTimeout = timeout;
		}

        /// <summary>
        /// Constructs an empty OleDBDataSource object.
        /// </summary>
		public OleDBDataSource()
		{
		}

        /// <summary>
        /// Gets or sets the Connection string.
        /// </summary>
		public string ConnectionString
		{
			get {return m_ConnectionString;}
			set {m_ConnectionString = value;}
		}

        [System.ComponentModel.DefaultValue(30)]
        public int CommandTimeout
        {
            get { return m_CommandTimeout; }
            set 
            {
                m_CommandTimeout = value; 
            }
        }

        /// <summary>
        /// Gets or sets the SQL statement.
        /// </summary>
		public string SQL
		{
			get {return m_SQL;}
			set {m_SQL = value;}
		}

		/// <summary>
		/// The SQL text serves as the data source name.
		/// </summary>
		string IDataSourceNamed.DataSourceName
		{
			get {return m_SQL;}
		}

		#region Serialization/Deserialiazation

		internal void WriteLayoutXml(XmlDocument layoutDoc, XmlElement node)
		{
			XmlElement childnode = layoutDoc.CreateElement("OleDbDataSource");
			node.AppendChild(childnode);
			string encrypted = null; 
			// If encryption throws, the connection string is written in plain text under "Connect"
			// instead of "ConnectE".
			try
			{
				encrypted = DataLayer.Encrypt(ConnectionString);
			}
			catch (Exception) {}

			XmlAttribute ndAtt;
			if (encrypted == null)
			{
				// Connection string is not encrypted
				ndAtt = layoutDoc.CreateAttribute("Connect");
				ndAtt.Value = ConnectionString;				
			}
			else
			{
				// Encrypted
				ndAtt = layoutDoc.CreateAttribute("ConnectE");
				ndAtt.Value = encrypted;
			}
			childnode.Attributes.Append(ndAtt);

			ndAtt = layoutDoc.CreateAttribute("SQL");
			ndAtt.Value = SQL;
			childnode.Attributes.Append(ndAtt);

            // The timeout is written only when it differs from 30, so ReadLayoutXml keeps the
            // default when the attribute is absent.
            if (CommandTimeout != 30)
            {
                ndAtt = layoutDoc.CreateAttribute("CommandTimeout");
                ndAtt.Value = CommandTimeout.ToString();
                childnode.Attributes.Append(ndAtt);
            }
		}

		internal void ReadLayoutXml(XmlNode node)
		{
			// "Connect" takes precedence over "ConnectE". Missing attributes leave the current
			// values unchanged. Decrypt errors are not caught here.
			XmlAttribute att = node.Attributes["Connect"];
			if (att != null)
			{
				ConnectionString = att.Value;
			}
			else // maybe the string is stored encrypted?
			{
				att = node.Attributes["ConnectE"];
				if (att != null)
				{
					ConnectionString = DataLayer.Decrypt(att.Value);
				}
			}
			att = node.Attributes["SQL"];
			if (att != null)
			{
				SQL = att.Value;
			}
            att = node.Attributes["CommandTimeout"];
            if (att != null)
            {
                // Throws FormatException when the attribute is not an integer.
                CommandTimeout = Int32.Parse(att.Value);
            }
		}
		#endregion
    }
}
