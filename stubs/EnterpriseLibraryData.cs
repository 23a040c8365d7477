// Stand-in for Enterprise Library Data, which NuGet does not serve here: runs the stored procedures on
// MariaDB through MySqlConnector, the values as parameters in order.
using System.Data;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using MySqlConnector;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public static class DatabaseFactory
    {
        /// <summary>
        /// The argument is used as the connection string itself and a SqlDatabase always comes
        /// back, unlike Enterprise Library, where the argument names a connection string in
        /// configuration.
        /// </summary>
        public static Database CreateDatabase(string connectionString)
        {
            return new SqlDatabase(connectionString);
        }
    }

    public abstract class Database
    {
        readonly string connectionString;

        protected Database(string connectionString)
        {
            this.connectionString = connectionString;
        }

        /// <summary>
        /// Returns one table per result set of the procedure.
        /// </summary>
        public DataSet ExecuteDataSet(string storedProcedureName, params object[] parameterValues)
        {
            DataSet ds = new DataSet();
            using (MySqlConnection con = new MySqlConnection(connectionString))
                new MySqlDataAdapter(Command(con, storedProcedureName, parameterValues)).Fill(ds);
            return ds;
        }

        public int ExecuteNonQuery(string storedProcedureName, params object[] parameterValues)
        {
            using (MySqlConnection con = new MySqlConnection(connectionString))
            {
                con.Open();
                return Command(con, storedProcedureName, parameterValues).ExecuteNonQuery();
            }
        }

        static MySqlCommand Command(MySqlConnection con, string storedProcedureName, object[] parameterValues)
        {
            MySqlCommand cmd = new MySqlCommand("CALL " + storedProcedureName + "(" + string.Join(",", parameterValues.Select((v, i) => "@p" + i)) + ")", con);
            for (int i = 0; i < parameterValues.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, parameterValues[i]);
            return cmd;
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Data.Sql
{
    public class SqlDatabase : Database
    {
        public SqlDatabase(string connectionString) : base(connectionString)
        {
        }
    }
}
