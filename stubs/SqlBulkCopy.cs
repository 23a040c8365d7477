// Stand-in for System.Data's SqlBulkCopy, which needs SQL Server: hands the rows on to MySqlConnector's
// MySqlBulkCopy (the connection string needs AllowLoadLocalInfile=true). Compiled into the site, where it
// takes the place of System.Data's class.
using System.Collections.Generic;
using MySqlConnector;

namespace System.Data.SqlClient
{
    public class SqlBulkCopy : IDisposable
    {
        readonly string connectionString;

        public SqlBulkCopy(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public string DestinationTableName { get; set; }
        public List<SqlBulkCopyColumnMapping> ColumnMappings { get; } = new List<SqlBulkCopyColumnMapping>();

        public void WriteToServer(DataTable table)
        {
            using (MySqlConnection con = new MySqlConnection(connectionString))
            {
                con.Open();
                MySqlBulkCopy bulkCopy = new MySqlBulkCopy(con) { DestinationTableName = DestinationTableName };
                foreach (SqlBulkCopyColumnMapping mapping in ColumnMappings)
                    bulkCopy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(table.Columns.IndexOf(mapping.SourceColumn), mapping.DestinationColumn));
                bulkCopy.WriteToServer(table);
            }
        }

        public void Close()
        {
        }

        // WriteToServer opens and closes its own connection, so there is nothing left to release.
        public void Dispose()
        {
        }
    }
}
