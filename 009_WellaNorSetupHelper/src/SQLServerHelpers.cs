using System;
using System.Data.SqlClient;

namespace WellaNor.Setup.Helper
{
    /// <summary>
    /// SQL Server checks made before a database is used.
    /// </summary>
    public static class SQLServerHelpers
    {
        private const string SnapshotIsolationQuery = "SELECT snapshot_isolation_state FROM sys.databases WHERE name = @databaseName";

        /// <summary>
        /// Opens and closes a connection; on failure the message says why.
        /// </summary>
        public static bool TestSqlConnection(string connectionString, out string message)
        {
            message = string.Empty;
            try
            {
                using (var connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                }

                return true;
            }
            catch (SqlException ex)
            {
                message = ex.Message;
            }
            catch (InvalidOperationException ex)
            {
                message = ex.Message;
            }
            catch (ArgumentException ex)
            {
                message = ex.Message;
            }

            return false;
        }

        /// <summary>
        /// True when ALLOW_SNAPSHOT_ISOLATION is on for the database.
        /// </summary>
        public static bool IsSnapshotIsolationOn(string connectionString, string databaseName, out string message)
        {
            message = string.Empty;
            try
            {
                using (var connection = new SqlConnection(connectionString))
                using (var command = new SqlCommand(SnapshotIsolationQuery, connection))
                {
                    command.Parameters.AddWithValue("@databaseName", databaseName ?? string.Empty);
                    connection.Open();
                    return ConvertFromDBValue<byte>(command.ExecuteScalar()) == 1;
                }
            }
            catch (SqlException ex)
            {
                message = ex.Message;
            }
            catch (InvalidOperationException ex)
            {
                message = ex.Message;
            }

            return false;
        }

        /// <summary>
        /// A column value as T; no row (null) or NULL (DBNull) gives default(T).
        /// </summary>
        public static T ConvertFromDBValue<T>(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return default(T);
            }

            return (T)value;
        }
    }
}
