/*
 * DataLayer puts whichever data source a report is given behind one forward-only record cursor.
 * The source can be a data reader, a DataSet member table, a DataView, a DataTable, DataRows, an
 * IList, an XML source or an OLE DB or SQL query descriptor. The DataSource setter stores the
 * value in exactly one family of fields and closes any open run. Open then picks the source kind
 * by field precedence, executes the query when a descriptor is given (opening and owning the
 * connection), and maps each column name to its ordinal in the shared FieldCollection.
 * GetNextRecord moves through the rows, keeping m_RecordCount, m_eof and IsEmpty, and lets the
 * report adjust EOF. The GetFieldValue overloads read the current row, and Close or Dispose
 * release only the readers and connections this class opened.
 */
using System;//System.dll
using System.Runtime;
using System.Security;
using System.IO;
using System.Collections;//System.dll
using System.Data;//System.dll
using System.Data.OleDb;
using System.Text;
using System.Diagnostics;//System.dll
using System.ComponentModel;//System.dll
using System.Xml;//System.Xml.dll
using System.Resources;//System.dll
using System.Globalization;//System.dll
using System.Security.Cryptography;
using DataDynamics.ActiveReports.DataSources;

namespace DataDynamics.ActiveReports
{
	public class DataLayer : IDisposable 
	{
		#region Encript and decript functions
		/// <summary>
		/// Encrypt and Decrypt both build their Rijndael transforms from these two 16-byte arrays,
		/// so text produced by Encrypt can only be read back by Decrypt while these arrays hold the
		/// same values.
		/// </summary>
		private static byte[] s_key = new byte[16];
		private static byte[] s_IV = new byte[16];

		/// <summary>
		/// This function uses Rijndael encryption to encrypt passed text
		/// </summary>
		/// <param name="text">The text to be encrypted.</param>
		/// <returns>Returns encrypted string</returns>
		internal static string Encrypt(string text)
		{
			// This functions uses the Rijndael encryption class to encypt passed text
			MemoryStream memoryStream = new MemoryStream();
			RijndaelManaged cryptoLib = new RijndaelManaged();
			CryptoStream target = new CryptoStream(memoryStream, cryptoLib.CreateEncryptor(s_key, s_IV), CryptoStreamMode.Write);
			StreamWriter writer = new StreamWriter(target);
			writer.Write(text);
			// Closing the writer flushes its buffered text into the crypto stream, which then
			// writes the final padded block; reading the memory stream before this close would
			// lose the last block.
			writer.Close();
			target.Close();
			// MemoryStream.ToArray still works after the stream has been closed, so the whole
			// ciphertext is returned here as Base64 text.
			return Convert.ToBase64String(memoryStream.ToArray());
		}


		/// <summary>
		/// This function uses Rijndael encryption to decrypt passed encrypted text
		/// </summary>
		/// <param name="text">The text to be decrypted.</param>
		/// <returns>Returns decrypted string</returns>
		internal static string Decrypt(string text)
		{
			// The input must be Base64 text shaped like Encrypt's output: malformed Base64 throws
			// FormatException, and ciphertext made with other key or IV values fails while the
			// padding is removed.
			string ret = null;
			// This functions uses the Rijndael encryption class to decypt passed text
			byte[] memBytes = Convert.FromBase64String(text);
			RijndaelManaged cryptoLib = new RijndaelManaged();
			CryptoStream source = new CryptoStream(new MemoryStream(memBytes), cryptoLib.CreateDecryptor(s_key, s_IV), CryptoStreamMode.Read);
			StreamReader reader = new StreamReader(source);
			ret = reader.ReadToEnd();
			reader.Close();
			return ret;
		}

		#endregion
		#region DataLayer members

		#region Private Members

		/// <summary>
		/// Counts GetNextRecord calls since Open, including the call that reached the end, so the
		/// current row of an in-memory source is m_RecordCount - 1.
		/// </summary>
		private int m_RecordCount;
		/// <summary>
		/// Open sets this to true, and the first GetNextRecord replaces it with that call's EOF
		/// result; while it is true, the GetFieldValue overloads that take a cookie return null.
		/// </summary>
		internal bool IsEmpty;
		private ActiveReport3 m_Report = null;
		private bool m_disposed = false;
		/// <summary>
		/// Wraps an IList source; when set, m_dr refers to this same object, so the reader branches
		/// also drive list sources.
		/// </summary>
		private ListDataSource m_listReader = null;

		/// <summary>
		/// Represents a non-specific IDataReader source. Can be a SQL DataReader, 
		/// XML DataReader, etc...
		/// </summary>
		private IDataReader m_dr = null;

		/// <summary>
		/// Represents a DataSet, Typed or Untyped
		/// </summary>
		private DataSet m_ds = null;

		/// <summary>
		/// Represents a DataView source - a filtered version of a DataTable in a DataSet
		/// </summary>
		private DataView m_dv = null;

		/// <summary>
		/// Represents a DataTable
		/// </summary>
		private DataTable m_dt = null;

		/// <summary>
		/// Represents an array of DataRows
		/// </summary>
		private DataRow[] m_dra = null;

		/// <summary>
		/// The data source object
		/// </summary>
		private object m_DbDataSource = null;

		/// <summary>
		/// Determines which type of data this class instance encapsulates
		/// </summary>
		private bool m_IsDataSet = false;
		/// <summary>
		/// Open sets these kind flags from whichever source field is filled, and GetNextRecord
		/// reads them to choose its branch.
		/// </summary>
		private bool m_IsDataReader = false;
		/// <summary>
		/// True only after Open has executed a query on a connection it created; Close and Dispose
		/// release the reader and connections only in that case.
		/// </summary>
		private bool m_ownConnection = false;
		private bool m_IsDataView = false;
		private bool m_IsDataTable = false;
		private bool m_IsDataRows = false;

		/// <summary>
		/// DataMember property
		/// </summary>
		public string DataMember = null;

		/// <summary>
		/// Stops Open from running twice; Close clears it, and the DataSource setter clears it
		/// through Close.
		/// </summary>
		private bool m_opened = false;
		/// <summary>
		/// True if the end of the data has been reached
		/// </summary>
		private bool m_eof = false;
		private OleDbConnection m_oleDbConnection = null;
		private System.Data.SqlClient.SqlConnection m_SqlConnection = null;
		/// <summary>
		/// Created on the first Open and kept across later opens, so field entries added earlier
		/// keep their positions while Open only reassigns their ordinals.
		/// </summary>
		private FieldCollection m_Fields = null;

		#endregion
		/// <summary>
		/// Open reads the report's Parameters for query sources, and GetNextRecord passes each EOF
		/// result to the report's MoveNext.
		/// </summary>
		internal DataLayer(ActiveReport3 report)
		{
			m_Report = report;
		}

		#region Destructors/Disposure

		/// <summary>
		/// Explicitly disposes resources for the class
		/// </summary>
		public void Dispose()
		{
			// Dispose all disposable resources
			Dispose(true);
			GC.SuppressFinalize(this);
		}


		/// <summary>
		/// Provides an external mechanism to dispose class instance data and close any
		/// connection usage for the OLEDB reader, SQL reader, or other opened ExecuteReader
		/// type objects
		/// </summary>
		/// <param name="bdisposing">flag to determine whether to proceed</param>
		protected virtual void Dispose(bool bdisposing)
		{
			// Repeated calls do nothing, because m_disposed is set at the end whichever path ran.
			if (!m_disposed)
			{
				if (bdisposing)
				{
					// Readers and connections supplied by the caller stay open; only ones created
					// by Open are closed here.
					if (m_ownConnection)
					{
						if (m_dr != null)
						{
							// If the database connections were opened here, close them.
							// Otherwise leave them open.
							m_dr.Close();
							m_dr.Dispose();
							if (m_oleDbConnection != null)
							{
								m_oleDbConnection.Close();
								m_oleDbConnection.Dispose();
							}
							if (m_SqlConnection != null)
							{
								m_SqlConnection.Close();
								m_SqlConnection.Dispose();
							}
						}
					}
				}

				// Dispose this class' resources here
				if (m_listReader != null)
				{
					m_listReader.Dispose();
					m_listReader = null;
				}
				// The DataSet is disposed, while the view, table and row references are only
				// dropped.
				if (m_ds != null)
				{
					m_ds.Dispose();
				}
				if (m_dv != null)
				{
					m_dv = null;
				}
				if (m_dt != null)
				{
					m_dt = null;
				}
				if (m_dra != null)
				{
					m_dra = null;
				}
				m_Fields = null;
			}
			m_disposed = true;
		}

		#endregion

		/// <summary>
		/// Returns the source in the form it was assigned: the list for a list reader, the
		/// descriptor while its own reader is open, otherwise the reader, the DataSet or the stored
		/// object.
		/// </summary>
		public object DataSource
		{
			get
			{
				if (m_dr != null)
				{
					// Checked first because m_dr also holds the list reader whenever a list was
					// assigned.
					if (m_listReader != null)
					{
						return m_listReader.List;
					}
					else if (m_dr is OleDbDataReader && m_DbDataSource is OleDBDataSource)
					{
						return m_DbDataSource;
					}
					else if (m_dr is System.Data.SqlClient.SqlDataReader && m_DbDataSource is SqlDBDataSource)
					{
						return m_DbDataSource;
					}
					else
					{
						return m_dr;
					}
				}
				else if (m_ds != null)
				{
					return m_ds;
				}
				else if (m_DbDataSource != null)
				{
					return m_DbDataSource;
				}
				return null;
			}

			// An open run is closed first so that a reader or connection made for the previous
			// source is released. All fields are then cleared, so only the new kind is set. A
			// DataTable, for example, fills m_dt and m_DbDataSource, and because Open tests m_dt
			// first it is handled as a table.
			set
			{
				m_ds = null; // Clear the reference
				if (m_opened)
				{
					Close();
				}
				m_dr = null; m_dv = null; m_dt = null; m_dra = null; m_listReader = null; m_DbDataSource = null;
				if (value is IDataReader)
				{
					m_dr = (IDataReader) value;
				}
				else if (value is DataSet)
				{
					m_ds = (DataSet) value;
				}
				else if (value is XMLDataSource)
				{
					m_DbDataSource = value;
				}
				else if (value is OleDBDataSource)
				{
					m_DbDataSource = value;
				}
				else if (value is SqlDBDataSource)
				{
					m_DbDataSource = value;
				}
				else if (value is DataView)
				{
					m_dv = value as DataView;
					m_DbDataSource = value;
				}
				else if (value is DataTable)
				{
					m_dt = value as DataTable;
					m_DbDataSource = value;
				}
				else if (value is DataRowCollection)
				{
					// The collection is copied into an array so that it goes through the same
					// row-array path as a DataRow[].
					DataRowCollection drs = value as DataRowCollection;
					DataRow [] drsArray;
					drsArray = new DataRow[drs.Count];
					drs.CopyTo(drsArray, 0);

					m_dra = drsArray;
					m_DbDataSource = value;
				}
				else if (value is DataRow[])
				{
					m_dra = value as DataRow[];
					m_DbDataSource = value;
				}
				else if (value is IList)
				{
					m_listReader = new ListDataSource(value as IList);
					m_dr = m_listReader;
					m_DbDataSource = value;
				}
				else if (value == null)
				{
					m_DbDataSource = null;
					m_ds = null;
					m_dr = null;
					m_listReader = null;
				}
			}
		}

		#region Properties
		/// <summary>
		/// True if the end of the data has been reached
		/// </summary>
		public bool EOF
		{
			get
			{
				return m_eof;
			}
		}
		#endregion


		#region Methods

		/// <summary>
		/// Checks the sql whether contais parameter.
		/// </summary>
		/// <param name="sql">The SQL.</param>
		/// <returns></returns>
		private static bool CheckParameter(string sql)
		{
			if (sql == null)
				return false;
			if (sql.IndexOf("<%") != -1)
				return true;
			return false;
		}
		
		public void Open()
		{
			// These two are reset on every call, even when the early return below skips the rest
			// of the method.
			IsEmpty = true;
			m_eof = false;
			// No need to open again if it's called more than once
			if (m_opened)
			{
				return;
			}

			m_IsDataReader = false;
			m_IsDataView = false;
			m_IsDataTable = false;
			m_IsDataRows = false;
			m_ownConnection = false;
			m_RecordCount = 0;

			// Create field collection
			if (m_Fields == null)
			{
				m_Fields = new FieldCollection(this);
			}

			// The precedence order is reader, DataSet, view, table, rows, then descriptor; it must
			// match the order used by the field-population block below.
			if (m_dr != null)
			{
				m_IsDataReader = true;
				// A list is read again from its first item on each run.
				if (m_listReader != null)
					m_listReader.Rewind();
			}
			else if (m_ds != null)
			{
				m_IsDataSet = true;
			}
			else if (m_dv != null)
			{
				m_IsDataView = true;
			}
			else if (m_dt != null)
			{
				m_IsDataTable = true;
			}
			else if (m_dra != null)
			{
				m_IsDataRows = true;
			}
			else if (m_DbDataSource != null)
			{
				if (m_DbDataSource is OleDBDataSource)
				{
					m_IsDataReader = true;
					//Added the following check to determine if there is something valid to execute
					OleDBDataSource dbds = (OleDBDataSource)this.m_DbDataSource;
					// When both strings are empty, nothing is executed and m_dr stays null.
					// GetNextRecord then falls through to its fallback branch, which gives one
					// record and then EOF.
					if (dbds.ConnectionString.Length > 0 || dbds.SQL.Length > 0)
					{
						OleDbConnection myDbConnection = new OleDbConnection();
						myDbConnection.ConnectionString = dbds.ConnectionString;
						myDbConnection.Open();
                        // When parameters have created a query, the SQL goes through
                        // ParamQuery.Build before it runs; otherwise the created-query state is
                        // cleared and the SQL runs as written.
                        if (m_Report.Parameters.AtLeastOneQueryCreated())
                        {   
                            string s;
                            if (m_Report.Parameters.AtLeastOneNeedsPrompt())
                            {
                                s = ParamQuery.Build(this.m_Report, dbds.SQL, false);
                            }
                            else
                            {
                                s = ParamQuery.Build(this.m_Report, dbds.SQL, false);
                            }
                            // The new connection is not yet stored in m_oleDbConnection, so it is
                            // closed here before the exception goes up; otherwise Close would
                            // never see it.
                            try
                            {
                                OleDbCommand myCmd = new OleDbCommand(s, myDbConnection);
                                myCmd.CommandTimeout = dbds.CommandTimeout;
                                m_dr = myCmd.ExecuteReader();
                                // Storing the connection and setting ownership lets Close and
                                // Dispose release both the reader and this connection.
                                m_oleDbConnection = myDbConnection;
                                m_ownConnection = true;
                            }
                            catch (System.Exception)
                            {
                                myDbConnection.Close();
                                throw;
                            }
                        }
                        else
                        {
                            m_Report.Parameters.ClearQueryCreated();
                            OleDbCommand myCmd = new OleDbCommand(dbds.SQL, myDbConnection);
                            myCmd.CommandTimeout = dbds.CommandTimeout;
                            m_dr = myCmd.ExecuteReader();
                            m_oleDbConnection = myDbConnection;
                            m_ownConnection = true;
                        }
                    }
				}
				else if (m_DbDataSource is SqlDBDataSource)
				{
					m_IsDataReader = true;
					SqlDBDataSource dbds = (SqlDBDataSource)this.m_DbDataSource;
					// The connection is opened and owned just as in the OLE DB branch, but here
					// the command always runs, even when the strings are empty.
					System.Data.SqlClient.SqlConnection myDbConnection = new System.Data.SqlClient.SqlConnection(dbds.ConnectionString);
					myDbConnection.Open();
					System.Data.SqlClient.SqlCommand myCmd;
                    if (this.m_Report.Parameters.AtLeastOneQueryCreated())
                    {
                        string s = ParamQuery.Build(this.m_Report, dbds.SQL, false);
                        myCmd = new System.Data.SqlClient.SqlCommand(s, myDbConnection);
                    }
                    else
                    {
                        myCmd = new System.Data.SqlClient.SqlCommand(dbds.SQL, myDbConnection);
                    }
					myCmd.CommandTimeout = dbds.CommandTimeout;
					m_dr = myCmd.ExecuteReader();
					m_SqlConnection = myDbConnection;
					m_ownConnection = true;
				}
				else if (m_DbDataSource is XMLDataSource)
				{
					XMLDataSource dbds = (XMLDataSource)this.m_DbDataSource;
					// The source is moved back to its first position so each run starts at the
					// beginning; XML sources have no reader, so no fields are filled below.
					if (dbds.CurrentPosition != 0)
					{
						dbds.MoveFirst();
					}

				}
			}

			if (m_dr != null)
			{
				#region Populate the field collection
				int fieldCount = m_dr.FieldCount;
				int fieldIndex;

				// Get the schema to retrieve Column Names
				DataTable dtSchema = m_dr.GetSchemaTable();
				int columnNameIdx = -1;
				// Schema column names are used only when the schema has a row for each field.
				// Otherwise fields are named "Field0", "Field1" and so on by ordinal.
				if (dtSchema != null && (dtSchema.Rows.Count >= fieldCount))
				{
					columnNameIdx = dtSchema.Columns.IndexOf("ColumnName");
				}
				// Loop through the fields, ordered by fieldIndex, and match them
				// with the schema column name
				for (fieldIndex = 0 ; fieldIndex < fieldCount ; fieldIndex++)
				{
					if (dtSchema != null && (columnNameIdx != -1))
					{
						string fieldName = dtSchema.Rows[fieldIndex].ItemArray.GetValue(columnNameIdx).ToString();
						// An existing entry with this name is reused and only its ordinal updated.
						// With duplicate names the later column wins: "Id" at ordinals 0 and 3
						// maps to 3.
						int fieldNdx = m_Fields.IndexOf(fieldName);
						if (fieldNdx == -1)
						{
							fieldNdx = m_Fields.Add(fieldName, true);
						}
						this.m_Fields[fieldNdx].fieldIndex = fieldIndex;
					}
					else
					{
						string fieldName = "Field" + fieldIndex.ToString();
						int fieldNdx = m_Fields.IndexOf(fieldName);
						if (fieldNdx == -1)
						{
							fieldNdx = m_Fields.Add(fieldName, true);
						}
						this.m_Fields[fieldNdx].fieldIndex = fieldIndex;
					}
				}
				#endregion
			}
			else if (m_dv != null)
			{
				#region Populate the field collection
				DataColumnCollection cols = m_dv.Table.Columns;
				for (int i = 0, ni = cols.Count; i < ni; i++)
				{
					string fieldName = cols[i].ColumnName;

					int fieldNdx = m_Fields.IndexOf(fieldName);
					if (fieldNdx == -1)
					{
						fieldNdx = m_Fields.Add(fieldName, true);
					}
					this.m_Fields[fieldNdx].fieldIndex = i;
				}
				#endregion
			}
			else if (m_dt != null)
			{
				#region Populate the field collection
				DataColumnCollection cols = m_dt.Columns;
				for (int i = 0, ni = cols.Count; i < ni; i++)
				{
					string fieldName = cols[i].ColumnName;
					int fieldNdx = m_Fields.IndexOf(fieldName);
					if (fieldNdx == -1)
					{
						fieldNdx = m_Fields.Add(fieldName, true);
					}
					this.m_Fields[fieldNdx].fieldIndex = i;
				}
				#endregion
			}
			else if (m_dra != null)
			{
				#region Populate the field collection
				// An empty row array yields no fields, because the columns are taken from the
				// first row's table.
				if (m_dra.Length > 0)
				{
					DataColumnCollection cols = m_dra[0].Table.Columns;
					for (int i = 0, ni = cols.Count; i < ni; i++)
					{
						string fieldName = cols[i].ColumnName;
						int fieldNdx = m_Fields.IndexOf(fieldName);
						if (fieldNdx == -1)
						{
							fieldNdx = m_Fields.Add(fieldName, true);
						}
						this.m_Fields[fieldNdx].fieldIndex = i;
					}
				}
				#endregion
			}
			else if (m_ds != null)
			{
				// A DataSet source needs DataMember to name an existing table; otherwise
				// ReportDataException is thrown before any field is added.
				if (m_ds.Tables[DataMember] == null)
				{
					throw new ReportDataException(Resources2.ReportStrings.GetString("DataLayerException1", "DataMember not found. Please check your report DataSource and DataMember properties"));
				}

				#region Populate the field collection
				DataColumnCollection cols = m_ds.Tables[DataMember].Columns;
				for (int i = 0, ni = cols.Count; i < ni; i++)
				{
					string fieldName = cols[i].ColumnName;
					int fieldNdx = m_Fields.IndexOf(fieldName);
					if (fieldNdx == -1)
					{
						fieldNdx = m_Fields.Add(fieldName, true);
					}
					this.m_Fields[fieldNdx].fieldIndex = i;
				}
				#endregion
			}

			// Set only after everything above succeeded, so an exception leaves the layer closed
			// and the next Open tries again.
			m_opened = true;
		}

		public void ClearFields()
		{
			// Clear the Field collection
			if (m_Fields != null && m_Fields.Count > 0)
			{
				m_Fields.Clear();
			}
		}

		public void Close()
		{
			// Only close if an active connection exists and the reader created below
			// is used ...
			if (m_opened && m_IsDataReader && m_ownConnection)
			{				
				try
				{
					if (m_dr != null)
					{
						m_dr.Close();
						if (m_dr != null)
						{
							m_dr.Dispose();
						}
					}
				}
				catch (Exception)
				{
				}
				finally
				{						
					// Errors while closing are swallowed, and the field is cleared in finally so a
					// later Close or Dispose does not touch it again.
					m_dr = null;
				}

				// If the database connections were opened here, close them.
				// Otherwise leave them open.

				if (m_oleDbConnection != null)
				{
					try
					{
						m_oleDbConnection.Close();
						if (m_oleDbConnection != null)
						{
							m_oleDbConnection.Dispose();
						}
					}
					catch (Exception)
					{
					}
					finally
					{
						m_oleDbConnection = null;
					}
				}
				if (m_SqlConnection != null)
				{
					try
					{
						m_SqlConnection.Close();
						if (m_SqlConnection != null)
						{
							m_SqlConnection.Dispose();
						}
					}
					catch(Exception)
					{
					}
					finally
					{
						m_SqlConnection = null;
					}
				}
			}
			// Cleared in every case, so the next Open looks at the source again and rewinds lists
			// and XML sources.
			m_opened = false;
		}

		/// <summary>
		/// Returns null when the layer is empty or has no reader. Otherwise the value comes from
		/// the list reader's GetValue for this name and cookie, and any exception there becomes
		/// null.
		/// </summary>
		public object GetFieldValue(string fieldName, int cookie)
		{
			if (IsEmpty)
				return null;

			object olv;
			if (m_dr != null)
			{
				try
				{
                    olv = ((ListDataSource)m_dr).GetValue(fieldName, cookie);
				}
				catch (Exception)
				{
					olv = null;
				}
			}
			else
			{
				return null;
			}
			return olv;
		}

		/// <summary>
		/// Row count for DataSet, view, table and row sources; -1 for reader, list and XML sources.
		/// </summary>
		private int RecordsCount
		{
			get
			{
				int numRecords = -1;
				if (m_ds != null)
					numRecords = m_ds.Tables[DataMember].Rows.Count;
				else if (m_dv != null)
					numRecords = m_dv.Count;
				else if (m_dt != null)
					numRecords = m_dt.Rows.Count;
				else if (m_dra != null)
					numRecords = m_dra.Length;
				return numRecords;
			}
		}

		public object GetFieldValue(int cookie)
		{
			if (IsEmpty)
				return null;

			int recNo;
			// GetNextRecord raises m_RecordCount after each row, so the current row is one less.
			// After EOF the count passes the row count and is clamped to the last row: with 3 rows
			// and a count of 4, recNo 3 becomes 2.
			recNo = m_RecordCount - 1;
			if (recNo >= RecordsCount)
			{
				recNo = Math.Max(RecordsCount - 1, 0);
			}
			
			if (m_dr != null)
			{
				// The cookie is a column ordinal, the same value Open stored in the field's
				// fieldIndex.
				return m_dr.GetValue(cookie);
			}
			else if (m_ds != null)
			{
				return m_ds.Tables[DataMember].Rows[recNo].ItemArray[cookie];
			}
			else if (m_dv != null)
			{
				return m_dv[recNo].Row.ItemArray[cookie];
			}
			else if (m_dt != null)
			{
				return m_dt.Rows[recNo].ItemArray[cookie];
			}
			else if (m_dra != null)
			{
				return m_dra[recNo].ItemArray[cookie];
			}
			else
			{
				return null;
			}
		}

		public object GetFieldValue1(string fieldName)
		{
			// Always asks for the XML value with isOutputformatNull set to true.
			return GetFieldValue(fieldName, true);
		}

		public object GetFieldValue(string fieldName, bool isOutputformatNull)
		{
			// XML sources look the name up through Field. Reader sources compare it with schema
			// column names, ignoring case under the invariant culture, and return the first match.
			// Other sources return null.
			XMLDataSource xmlDataSource = this.DataSource as XMLDataSource;
			if (xmlDataSource != null)
			{
				return xmlDataSource.Field(fieldName, false, isOutputformatNull);
			}
			if (m_IsDataReader && m_dr != null)
			{
				DataTable dtSchema = m_dr.GetSchemaTable();
				int columnNameIdx = dtSchema.Columns.IndexOf("ColumnName");
				if (columnNameIdx != -1)
				{
					for (int i = 0 ; i < dtSchema.Rows.Count ; i++)
					{
						string fieldName1 = (string)dtSchema.Rows[i].ItemArray.GetValue(columnNameIdx);
						if (string.Compare(fieldName1, fieldName, true, CultureInfo.InvariantCulture) == 0)
							return m_dr.GetValue(i);
					}
				}
			}
			return null;
		}

		internal bool IsFreeForm
		{
			get
			{
				return DataSource is XMLDataSource;
			}
		}

		/// <summary>
		/// Returns true while a record is current. Inside each branch, ret or EOF means the end was
		/// reached, and the method returns its inverse. The layer is opened on first use.
		/// </summary>
		public bool GetNextRecord()
		{
			if (!m_opened)
			{
				Open();
			}

			if (m_IsDataReader && m_dr != null)
			{
				bool ret;
				// Once the end is reached, the reader is not read again and m_RecordCount stops
				// growing.
				if (m_eof)
					ret = true;
				else
				{
					ret = !m_dr.Read();
					++m_RecordCount;
				}
				// IncrementIndex runs after each successful read and once more on the first call,
				// including when the first read finds no rows.
				if (!ret)
					m_Fields.IncrementIndex();
				if(m_RecordCount == 1)
				{
					m_Fields.IncrementIndex();
					IsEmpty = ret;
				}

				if (m_Report != null)
				{
					// The report receives the EOF flag by reference and may change it; the value
					// left after this call is the one stored and returned.
					this.m_Report.MoveNext(ref ret);
				}

				m_eof = ret;
				return !ret;
			}
			else if (m_IsDataSet && m_ds != null)
			{
				bool ret;
				// The in-memory branches test for the end before counting. With 2 rows, calls 1
				// and 2 return true and call 3 returns false with m_RecordCount at 3; an empty
				// table returns false on the first call and leaves IsEmpty true.
				if (m_RecordCount >= m_ds.Tables[DataMember].Rows.Count)
				{
					ret = true; // true means EOF
				}
				else
				{		
					ret = false;
				}
				++m_RecordCount;
				if(m_RecordCount == 1)					
					IsEmpty = ret;
				
				if(!ret)
					this.m_Fields.IncrementIndex();
				if (m_Report != null)
				{
					this.m_Report.MoveNext(ref ret);
				}
				m_eof = ret;
				return !ret;
			}
			else if (m_IsDataView && m_dv != null)
			{
				bool ret;
				if (m_RecordCount >= m_dv.Count)
				{
					ret = true; // true means EOF
				}
				else
				{	
					ret = false;				
				}
				++m_RecordCount;
				if(m_RecordCount == 1)					
					IsEmpty = ret;

				if(!ret)
					this.m_Fields.IncrementIndex();
				if (m_Report != null)
				{
					this.m_Report.MoveNext(ref ret);
				}
				m_eof = ret;
				return !ret;
			}
			else if (m_IsDataTable && m_dt != null)
			{
				bool ret;
				if (m_RecordCount >= m_dt.Rows.Count)
				{
					ret = true; // true means EOF
				}
				else
				{
					ret = false;
				}
				++m_RecordCount;
				if(m_RecordCount == 1)					
					IsEmpty = ret;
				
				if(!ret)
					this.m_Fields.IncrementIndex();
				if (m_Report != null)
				{
					this.m_Report.MoveNext(ref ret);
				}
				m_eof = ret;
				return !ret;
			}
			else if (m_IsDataRows && m_dra != null)
			{
				bool ret;
				if (m_RecordCount >= m_dra.Length)
				{
					ret = true; // true means EOF
				}
				else
				{
					ret = false;
				}
				++m_RecordCount;
				if(m_RecordCount == 1)					
					IsEmpty = ret;
				
				if(!ret)
					this.m_Fields.IncrementIndex();
				if (m_Report != null)
				{
					this.m_Report.MoveNext(ref ret);
				}
				m_eof = ret;
				return !ret;
			}
			else if (m_DbDataSource is XMLDataSource)
			{
				XMLDataSource ds = m_DbDataSource as XMLDataSource;

				// On the first call the source moves to its first record, and later calls move
				// forward; the end is read from the source's own EOF.
				if (this.m_RecordCount == 0)
					ds.MoveFirst();
				else
					ds.MoveNext();
				
				bool m_Eof = ds.EOF;
				++this.m_RecordCount;
				if(this.m_RecordCount == 1)	
					IsEmpty = m_Eof;
				if(!m_Eof)
					this.m_Fields.IncrementIndex();
				if (m_Report != null)
				{
					this.m_Report.MoveNext(ref m_Eof);
				}
				m_eof = m_Eof;
				return !m_Eof;

			}
			// With no usable source, the first call gives one record and every later call gives
			// EOF. Here IsEmpty is taken after the report's MoveNext, so it reflects any change
			// the report made.
			bool EOF;
			if(this.m_RecordCount == 0)
				EOF = false;
			else
			{
				EOF = true;
			}

			++this.m_RecordCount;
			
			if(!EOF)
				this.m_Fields.IncrementIndex();
			if (m_Report != null)
			{
				this.m_Report.MoveNext(ref EOF);
			}
			if(this.m_RecordCount == 1)
			{
				IsEmpty = EOF;
			}
			m_eof = EOF;
			return !EOF;
		}
		#endregion

		/// <summary>
		/// Gets the Collection of Fields.
		/// </summary>
		public FieldCollection Fields
		{
			// Reading Fields opens the layer if needed, which can execute a query and open a
			// connection.
			get
			{
				if (m_Fields != null && m_opened)
				{
					return m_Fields;
				}
				else if (!m_opened)
				{
					Open();
				}

				return m_Fields;
			}
		}

		internal bool IsListDataSourceNull
		{
			get
			{
				return m_listReader == null;
			}
		}
		#endregion
    }
}
