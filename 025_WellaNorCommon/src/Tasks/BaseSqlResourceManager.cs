/*
 * Base class for code that runs SQL Server commands against the database named in a connection
 * string. It opens connections and runs plain SQL, including multi-batch scripts split on GO lines
 * and scripts read from embedded assembly resources. It also runs stored procedures: each
 * procedure's parameter list is derived from the server once, cached, and copied into every new
 * command. Callers pass parameter values as a flat list of alternating names and values.
 * Subclasses supply CreateSchema and DropSchema, and CreateDatabase creates the configured catalog
 * through the master database if it does not exist.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text.RegularExpressions;

namespace WellaNor.Common.Tasks
{
    public abstract class BaseSqlResourceManager
    {
        #region Private Members

        /// <summary>
        /// Keyed by stored procedure name exactly as passed, using the dictionary's default
        /// ordinal, case-sensitive comparison, so "dbo.P" and "P" are cached separately. Each entry
        /// is a command whose Parameters were derived from the server. The dictionary is shared
        /// across threads, and every access locks on the dictionary itself.
        /// </summary>
        private readonly Dictionary<string, SqlCommand> _cachedStoredProcedureParameters = new Dictionary<string, SqlCommand>();
        private readonly SqlCommandBuilder _sqlCommandBuilder = new SqlCommandBuilder();

        #endregion

        #region Constructors

        protected BaseSqlResourceManager(string connectionString)
        {
            _connectionString = connectionString;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The caller owns the returned open connection and must dispose it.
        /// </summary>
        protected SqlConnection OpenConnection()
        {
            SqlConnection conn = new SqlConnection(_connectionString);
            conn.Open();
            return conn;
        }

        /// <summary>
        /// The resource name is resolved against the namespace of embeddedSqlContainingType. For a
        /// type in namespace A.B, the name "Create.sql" looks up "A.B.Create.sql". If no resource
        /// matches, the stream is null and the StreamReader constructor throws.
        /// </summary>
        protected void ExecuteEmbeddedSql(SqlConnection sqlConnection, Type embeddedSqlContainingType,
                                          string embeddedSqlScriptName)
        {
            string sqlScript;
            using (Stream sqlReadStream = embeddedSqlContainingType.Assembly.GetManifestResourceStream(
                                              embeddedSqlContainingType, embeddedSqlScriptName))
            {
                using (StreamReader sr = new StreamReader(sqlReadStream))
                {
                    sqlScript = sr.ReadToEnd();

                }
            }

            ExecuteSqlScript(sqlConnection, sqlScript);
        }

        // Script can have N embedded scripts separated by 'GO'
        protected void ExecuteSqlScript(SqlConnection sqlConnection, string sqlScript)
        {
            // Multiline lets ^ and $ match at line ends, so only a line holding nothing but GO and
            // whitespace separates batches. For example, "CREATE TABLE T (Id int)\nGO\nINSERT ..."
            // becomes two batches. The match is case-sensitive, so a lowercase "go" line does not
            // split the script.
            string[] streamScripts = Regex.Split(sqlScript, @"^\s*GO\s*$", RegexOptions.Multiline);
            foreach (string scriptFrag in streamScripts)
            {
                // Empty or whitespace-only pieces, such as the text after a trailing GO, are
                // skipped rather than sent to the server.
                if ((scriptFrag.Trim().Length > 0))
                {
                    ExecuteSql(sqlConnection, scriptFrag);
                }
            }
        }

        /// <summary>
        /// The connection must already be open. The parameters are alternating name and value
        /// pairs, as described at PrepareCommandParameters.
        /// </summary>
        protected void ExecuteSql(SqlConnection sqlConnection, string sql, params object[] parameters)
        {
            SqlCommand sqlCommand = new SqlCommand(sql, sqlConnection);
            sqlCommand.CommandType = CommandType.Text;

            PrepareCommandParameters(sqlCommand, parameters);

            sqlCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// The command is returned so the caller can read output and return-value parameters after
        /// execution.
        /// </summary>
        protected SqlCommand ExecuteStoredProcedureNonQuery(SqlConnection sqlConnection, string storedProcedure,
                                                            params object[] parameters)
        {
            SqlCommand sqlCommand = CreateStoredProcedureSqlCommand(sqlConnection, storedProcedure, parameters);

            sqlCommand.ExecuteNonQuery();
            return sqlCommand;
        }

        /// <summary>
        /// The reader is tied to the open connection. The command is handed out so output
        /// parameters can be read once the reader is closed.
        /// </summary>
        protected SqlDataReader ExecuteStoredProcedureReader(out SqlCommand sqlCommand, SqlConnection sqlConnection,
                                                             string storedProcedure, params object[] parameters)
        {
            sqlCommand = CreateStoredProcedureSqlCommand(sqlConnection, storedProcedure, parameters);

            return sqlCommand.ExecuteReader();
        }

        protected SqlDataReader ExecuteStoredProcedureReader(SqlConnection sqlConnection, string storedProcedure,
                                                             params object[] parameters)
        {
            SqlCommand sqlCommand;
            return ExecuteStoredProcedureReader(out sqlCommand, sqlConnection, storedProcedure, parameters);
        }

        /// <summary>
        /// On the first call for a procedure name, DeriveParameters asks the server for the
        /// parameter list over the given connection, which must be open, and the result is cached.
        /// Later calls skip the server round trip. The lock is held during derivation, so
        /// concurrent first calls wait for the first one. If derivation throws, nothing is cached
        /// and the next call tries again.
        /// </summary>
        private void PrepareStoredProcedureCommandParametersFromCache(SqlConnection sqlConnection, SqlCommand sqlCommand)
        {
            SqlCommand sqlCommandCached;

            lock (_cachedStoredProcedureParameters)
            {
                if (!_cachedStoredProcedureParameters.TryGetValue(sqlCommand.CommandText, out sqlCommandCached))
                {
                    sqlCommandCached = new SqlCommand(sqlCommand.CommandText, sqlConnection);
                    sqlCommandCached.CommandType = CommandType.StoredProcedure;

                    SqlCommandBuilder.DeriveParameters(sqlCommandCached);

                    _cachedStoredProcedureParameters[sqlCommand.CommandText] = sqlCommandCached;
                }
            }

            foreach (SqlParameter sqlParameter in sqlCommandCached.Parameters)
            {
                // Each parameter is cloned because a SqlParameter can belong to only one parameter
                // collection. Clones also keep one command's values from leaking into the cached
                // copy or into other commands.
                sqlCommand.Parameters.Add((SqlParameter)((ICloneable)sqlParameter).Clone());
            }
        }

        protected SqlCommand CreateStoredProcedureSqlCommand(SqlConnection sqlConnection, string storedProcedure, object[] parameters)
        {
            SqlCommand sqlCommand = new SqlCommand(storedProcedure, sqlConnection);
            sqlCommand.CommandType = CommandType.StoredProcedure;

            // Derived parameters are added first. Supplied values then overwrite them by name, so
            // a supplied name must match the derived name including its "@" prefix. A name that
            // was not derived is added as a new parameter.
            PrepareStoredProcedureCommandParametersFromCache(sqlConnection, sqlCommand);
            PrepareCommandParameters(sqlCommand, parameters);

            return sqlCommand;
        }

        protected void PrepareCommandParameters(SqlCommand sqlCommand, params object[] parameters)
        {
            for (int i = 0; i < parameters.Length; i += 2)
            {
                string parameterName = (string)parameters[i];
                object parameterValue = parameters[i + 1];

                AddParameter(sqlCommand, parameterName, parameterValue);
            }
        }

        /// <summary>
        /// A null value is sent as DBNull.Value, which the server receives as SQL NULL. Because
        /// this method is virtual, subclasses can change how values are converted or bound.
        /// </summary>
        protected virtual void AddParameter(SqlCommand sqlCommand, string parameterName, object parameterValue)
        {
            if (parameterValue == null)
                parameterValue = DBNull.Value;

            if (sqlCommand.Parameters.Contains(parameterName))
            {
                sqlCommand.Parameters[parameterName].Value = parameterValue;
            }
            else
            {
                sqlCommand.Parameters.AddWithValue(parameterName, parameterValue);
            }
        }

        #endregion

        #region inline Public Properties

        public string ConnectionString
        {
            get { return _connectionString; }
        }

        #endregion

        public abstract void CreateSchema();
        public abstract void DropSchema();

        /// <summary>
        /// For a configured catalog "Tasks", the generated statement runs CREATE DATABASE [Tasks]
        /// only when DB_ID('Tasks') returns NULL, so calling this again is harmless. It uses its
        /// own connection to master, which is disposed when done.
        /// </summary>
        public virtual void CreateDatabase()
        {
            string connString = GetMasterDatabaseConnectionString();
            string initialCatalog = new SqlConnectionStringBuilder(_connectionString).InitialCatalog;

            // The database name is quoted as an identifier because CREATE DATABASE cannot take a parameter.
            string objectCheckerStatement = String.Format(@"
IF DB_ID (@DatabaseName) IS NULL
BEGIN
    CREATE DATABASE {0}
END", QuoteIdentifier(initialCatalog));

            using (SqlConnection sqlConnection = new SqlConnection(connString))
            {
                sqlConnection.Open();
                ExecuteSql(sqlConnection, objectCheckerStatement, "@DatabaseName", initialCatalog);
            }
        }

        #region Protected Methods

        protected string GetMasterDatabaseConnectionString()
        {
            // Every setting of the configured connection string is kept except the catalog, which
            // is replaced with master.
            SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder(_connectionString) { InitialCatalog = "master" };
            return sb.ToString();
        }

        #endregion

        #region SqlCommandBuilder

        protected SqlCommandBuilder SqlCommandBuilder
        {
            get { return _sqlCommandBuilder; }
        }

        /// <summary>
        /// With the builder's default brackets, the name is wrapped and any "]" inside it is
        /// doubled. For example, a]b becomes [a]]b].
        /// </summary>
        protected string QuoteIdentifier(string unquotedIdentifier)
        {
            return SqlCommandBuilder.QuoteIdentifier(unquotedIdentifier);
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        private string _connectionString;

        #endregion
    }
}
