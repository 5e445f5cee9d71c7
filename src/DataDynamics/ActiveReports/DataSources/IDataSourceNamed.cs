/*
 * Exposes a read-only data source name to implementers inside this assembly.
 */
using System.Data.OleDb;
using System.Data.SqlClient;

namespace DataDynamics.ActiveReports.DataSources
{
    internal interface IDataSourceNamed
    {
        string DataSourceName { get; }
    }
}
