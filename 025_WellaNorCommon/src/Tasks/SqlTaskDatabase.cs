/*
 * Stores tasks, execution agents and resource requests in SQL Server through stored procedures.
 * Every public operation opens its own connection through the inherited OpenConnection and runs
 * one procedure through the inherited reader or non-query helper. Results are read before the
 * connection is disposed, so calls share no connection or transaction. Tasks are kept as
 * gzip-compressed BinaryFormatter bytes and resource arrays as XML strings. Each body runs inside
 * HandleException, which turns timeouts and deadlocks into RetryTransactionException and rethrows
 * everything else unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Data.SqlClient;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO.Compression;
using WellaNor.Common;
using WellaNor.Common.Exceptions;

namespace WellaNor.Common.Tasks
{
    /// <summary>
    /// Schema setup, connection opening and procedure execution come from BaseSqlResourceManager;
    /// this class supplies the script and procedure names, the parameters and the mapping of
    /// results.
    /// </summary>
    public class SqlTaskDatabase : BaseSqlResourceManager, ITaskDatabase
    {
        private Dictionary<Guid, DateTime> _taskExecutionAgents = new Dictionary<Guid, DateTime>();

        public SqlTaskDatabase(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Creates the database schema.
        /// </summary>
        public override void CreateSchema()
        {
            // The order is database first, then the schema script, then the stored procedure
            // script.
            using (SqlConnection connection = OpenConnection())
            {
                // Create the database and tables if they don't already exist.
                CreateDatabase();
                ExecuteEmbeddedSql(connection, typeof(SqlTaskDatabase), "Tasks_Schema.sql");
                ExecuteEmbeddedSql(connection, typeof(SqlTaskDatabase), "Tasks_StoredProcedures.sql");
            }
        }

        /// <summary>
        /// Drops the database schema.
        /// </summary>
        public override void DropSchema()
        {
            using (SqlConnection connection = OpenConnection())
            {
                // Drops in the reverse of CreateSchema's order: procedures first, then schema.
                ExecuteEmbeddedSql(connection, typeof(SqlTaskDatabase), "Tasks_DropStoredProcedures.sql");
                ExecuteEmbeddedSql(connection, typeof(SqlTaskDatabase), "Tasks_DropSchema.sql");
            }
        }

        public IEnumerable<Guid> ExpireTaskExecutionAgents(DateTime currentDateTimeUtc)
        {
            // The lambda's return value passes through HandleException<T>, so a timeout or
            // deadlock reaches the caller as RetryTransactionException; any other exception is
            // rethrown as it was.
            return HandleException(() =>
            {
                List<Guid> expiredTaskAgentIds;

                using (SqlConnection connection = OpenConnection())
                {
                    SqlDataReader sqlDataReader =
                        ExecuteStoredProcedureReader(connection, "vrm_tasks_ExpireTaskExecutionAgents",
                            "@CurrentDateTimeUtc", currentDateTimeUtc);

                    // An empty result set yields an empty list, never null.
                    expiredTaskAgentIds = new List<Guid>();

                    while (sqlDataReader.Read())
                    {
                        Guid taskExecutionAgentId = (Guid)sqlDataReader["TaskExecutionAgentId"];
                        expiredTaskAgentIds.Add(taskExecutionAgentId);
                    }
                }

                // The list is complete before the connection is disposed, so callers can enumerate
                // it without a live connection.
                return expiredTaskAgentIds;
            });
        }

        public DateTime UpdateTaskExecutionAgentExpiration(Guid taskExecutionAgentId,
            DateTime expirationDateTimeUtc)
        {
            return HandleException(() =>
            {
                DateTime previousExpirationDateTimeUtc;

                using(SqlConnection connection = OpenConnection())
                {
                    // The helper hands back the executed command so its output parameters can be
                    // read; @PreviousExpirationDateTimeUtc is read from it although this call does
                    // not list it.
                    SqlCommand sqlCommand =
                        ExecuteStoredProcedureNonQuery(connection, "vrm_tasks_UpdateTaskExecutionAgentExpiration",
                            "@TaskExecutionAgentId", taskExecutionAgentId, "@ExpirationDateTimeUtc", expirationDateTimeUtc);

                    // Per the interface, this is the value before the update: for example 10:00
                    // when the expiration moves from 10:00 to 10:05. A DBNull value would make the
                    // cast throw.
                    previousExpirationDateTimeUtc = (DateTime)sqlCommand.Parameters["@PreviousExpirationDateTimeUtc"].Value;
                }

                return previousExpirationDateTimeUtc;
            });
        }

        public Dictionary<Guid, TaskExecutionStatus> GetExpiredTasks(DateTime currentDateTimeUtc)
        {
            return HandleException(() =>
            {
                Dictionary<Guid, TaskExecutionStatus> expiredTaskIds;

                using(SqlConnection connection = OpenConnection())
                {
                    SqlDataReader sqlDataReader =
                        ExecuteStoredProcedureReader(connection, "vrm_tasks_GetExpiredTasks",
                            "@CurrentDateTimeUtc", currentDateTimeUtc);

                    expiredTaskIds = new Dictionary<Guid, TaskExecutionStatus>();

                    while (sqlDataReader.Read())
                    {
                        // The indexer, unlike Add, lets a task id repeated in a later row
                        // overwrite the earlier status instead of throwing ArgumentException. The
                        // column is unboxed as int before the enum cast, so it must arrive as a
                        // SQL int: a stored 2 becomes TaskExecutionStatus value 2, while a
                        // smallint or bigint would fail to unbox.
                        expiredTaskIds[(Guid)sqlDataReader["TaskId"]] =
                            (TaskExecutionStatus)((int)sqlDataReader["TaskExecutionStatus"]);
                    }
                }

                return expiredTaskIds;
            });
        }

        public void AddTask(ITask task, Guid taskId, DateTime? idleTimeout, DateTime? nonexistentResourcesTimeout)
        {
            HandleException(() =>
                {
                    using (SqlConnection connection = OpenConnection())
                    {
                        // Serialization completes in memory before the procedure runs, so a task
                        // that cannot be serialized never reaches the database.
                        MemoryStream stream = new MemoryStream();
                        // Compress stream
                        GZipStream compressedStream = new GZipStream(stream, CompressionMode.Compress);
                        BinaryFormatter serializer = new BinaryFormatter();
                        // BinaryFormatter needs the task's runtime type and every object it
                        // reaches to be [Serializable], or it throws SerializationException.
                        // Fields marked [NonSerialized], such as WorkItemTask's processor, are
                        // left out of the bytes.
                        serializer.Serialize(compressedStream, task);
                        // Need to close the stream before accessing ToArray().
                        compressedStream.Close();
                        // Closing the GZipStream also closes the MemoryStream, but ToArray still
                        // returns the contents after closing.
                        byte[] taskData = stream.ToArray();

                        // The id is sent as its own parameter next to the bytes, and both timeouts
                        // may be null.
                        ExecuteStoredProcedureNonQuery(connection, "vrm_tasks_AddTask",
                            "@TaskId", taskId, "@TaskData", taskData, "@IdleTimeout", idleTimeout,
                            "@NonExistentResourcesTimeout", nonexistentResourcesTimeout);
                    }
                });
        }

        public bool RemoveTask(Guid taskId)
        {
            return HandleException(() =>
                {
                    bool removed;

                    using (SqlConnection connection = OpenConnection())
                    {
                        SqlCommand sqlCommand = ExecuteStoredProcedureNonQuery(connection, "vrm_tasks_RemoveTask",
                            "@TaskId", taskId);

                        // Convert.ToBoolean accepts either a bool or a number, so a bit output of
                        // 1 or 0 maps to true or false; DoRequestResourcesExist instead unboxes
                        // directly and needs a bool.
                        removed = Convert.ToBoolean(sqlCommand.Parameters["@Removed"].Value);
                    }

                    return removed;
                });
        }

        /// <summary>
        /// Deadlines for nonexistent resources therefore keep whatever value AddTask stored.
        /// </summary>
        public void UpdateTaskNonExistentResourcesTimeout(Guid taskId, DateTime? nonexistentResourcesTimeout)
        {
            // No-op for SQL Server db implementation
        }

        public void UpdateTaskExecutionTimeout(Guid taskId, DateTime? executionTimeout)
        {
            HandleException(() =>
                {
                    using (SqlConnection connection = OpenConnection())
                    {
                        // Same shape as UpdateTaskStatusUpdateTimeout: both send @Timeout, and
                        // only the procedure name decides which deadline changes. A null value is
                        // passed through as given.
                        ExecuteStoredProcedureNonQuery(connection,
                            "vrm_tasks_UpdateTaskExecutionTimeout",
                            "@TaskId", taskId, "@Timeout", executionTimeout);
                    }
                });
        }

        public void UpdateTaskStatusUpdateTimeout(Guid taskId, DateTime? statusUpdateTimeout)
        {
            HandleException(() =>
                {
                    using (SqlConnection connection = OpenConnection())
                    {
                        ExecuteStoredProcedureNonQuery(connection,
                            "vrm_tasks_UpdateTaskStatusUpdateTimeout",
                            "@TaskId", taskId, "@Timeout", statusUpdateTimeout);
                    }
                });
        }

        public void UpdateTaskStatus(Guid taskId, TaskExecutionStatus status)
        {
            HandleException(() =>
                {
                    using(SqlConnection connection = OpenConnection())
                    {
                        // The status is sent as its int value, matching how GetExpiredTasks reads
                        // it back.
                        ExecuteStoredProcedureNonQuery(connection, "vrm_tasks_UpdateTaskStatus",
                            "@TaskId", taskId, "@TaskExecutionStatus", (int)status);
                    }
                });
        }

        public ITask GetTask(Guid taskId)
        {
            return HandleException(() =>
            {
                using(SqlConnection connection = OpenConnection())
                {
                    SqlDataReader reader = ExecuteStoredProcedureReader(connection, "vrm_tasks_GetTask",
                        "@TaskId", taskId);

                    // If no data associated to that taskId is found
                    if (!reader.Read())
                    {
                        // A missing row gives null rather than an exception, so callers must check
                        // the result before using the task.
                        return null;
                    }

                    // Deserialize bytes into an inflight task object.
                    byte[] array = (byte[])reader["TaskData"];
                    // Reverses AddTask's pipeline: raw bytes, then gzip decompression, then
                    // BinaryFormatter. Bytes produced any other way fail here.
                    MemoryStream stream = new MemoryStream(array);
                    // Decompress stream
                    GZipStream compressedStream = new GZipStream(stream, CompressionMode.Decompress);

                    BinaryFormatter deserializer = new BinaryFormatter();
                    // A stored object that is not an ITask throws InvalidCastException. Fields
                    // marked [NonSerialized] come back at their defaults, so WorkItemTask's
                    // processor is null until its BeginExecute runs.
                    return (ITask)deserializer.Deserialize(compressedStream);
                }
            });
        }

        /// <summary>
        /// Hack to XmlSerialize an array of objects.
        /// </summary>
        private string XmlSerializeToString<T>(T item)
        {
            // The serializer is built for the static type T, for example Resource[], so the root
            // element is ArrayOfResource. Element types outside what XmlSerializer knows for T
            // make Serialize throw InvalidOperationException.
            StringWriter writer = new StringWriter();
            XmlSerializer serializer = new XmlSerializer(typeof(T));

            serializer.Serialize(writer, item);
            // StringWriter reports UTF-16, so the XML declaration it produces names utf-16
            // encoding.
            return writer.ToString();
        }
        
        public void RegisterHandler(Guid requestHandlerId, Resource[] resources)
        {
            HandleException(() =>
                {
                    using(SqlConnection connection = OpenConnection())
                    {
                        // The whole array travels as one XML string parameter for the procedure to
                        // parse.
                        String xml = XmlSerializeToString(resources);
                        ExecuteStoredProcedureNonQuery(connection, "vrm_tasks_RegisterRequestHandler",
                            "@RequestHandlerId", requestHandlerId, "@Resources", xml);
                    }
                });
        }

        public void UnregisterHandler(Guid requestHandlerId)
        {
            HandleException(() =>
                {
                    using(SqlConnection connection = OpenConnection())
                    {
                        ExecuteStoredProcedureNonQuery(connection, "vrm_tasks_UnregisterRequestHandler",
                            "@RequestHandlerId", requestHandlerId);
                    }
                });
        }

        public void AddRequest(Guid requestId, ResourceRequest[] resources)
        {
            HandleException(() =>
                {
                    using(SqlConnection connection = OpenConnection())
                    {
                        String xml = XmlSerializeToString(resources);
                        ExecuteStoredProcedureNonQuery(connection, "vrm_tasks_AddRequest",
                            "@RequestID", requestId, "@Resources", xml);
                    }
                });
        }

        public void RemoveRequest(Guid requestId)
        {
            HandleException(() =>
                {
                    using (SqlConnection connection = OpenConnection())
                    {
                        ExecuteStoredProcedureNonQuery(connection, "vrm_tasks_RemoveRequest",
                            "@RequestId", requestId);
                    }
                });
        }

        /// <summary>
        /// Returns the RequestId of the first row the procedure yields, or null when it yields
        /// none.
        /// </summary>
        public Guid? SatisfyRequest(Guid requestHandlerId)
        {
            return HandleException(() =>
                {
                    using (SqlConnection connection = OpenConnection())
                    {
                        SqlDataReader reader = ExecuteStoredProcedureReader(connection, "vrm_tasks_SatisfyRequest",
                            "@RequestHandlerId", requestHandlerId);

                        if (!reader.Read())
                        {
                            return null;
                        }

                        // Unboxes the column as Guid and then wraps it in Guid?, so a DBNull
                        // column throws InvalidCastException instead of becoming null.
                        return (Guid?)(Guid)reader["RequestId"];
                    }
                });
        }

        public bool DoRequestResourcesExist(Guid requestId)
        {
            return HandleException(() =>
                {
                    using (SqlConnection connection = OpenConnection())
                    {
                        SqlCommand cmd = ExecuteStoredProcedureNonQuery(connection, "vrm_tasks_DoRequestResourcesExist",
                            "@RequestID", requestId);
                        // Direct unboxing needs the output value to be a boxed bool; DBNull would
                        // throw InvalidCastException.
                        return (bool)cmd.Parameters["@ResourcesExist"].Value;
                    }
                });
        }

        /// <summary>
        /// Both overloads run the body and let HandleException(Exception) replace timeouts and
        /// deadlocks; otherwise they rethrow the original exception.
        /// </summary>
        private void HandleException(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                HandleException(e);
                // Reached only when the helper returned: throw; then rethrows e with its original
                // stack trace, whereas a RetryTransactionException from the helper replaces e
                // entirely.
                throw;
            }
        }

        private T HandleException<T>(Func<T> action)
        {
            try
            {
                return action();
            }
            catch (Exception e)
            {
                HandleException(e);
                throw;
            }
        }

        private void HandleException(Exception e)
        {
            // Only errors that the static check classifies as a timeout or deadlock are wrapped;
            // for anything else this returns and the caller rethrows.
            if (RetryTransactionException.IsTimeoutOrDeadlock(e))
            {
                // Callers can catch this to rerun the whole operation; each method opens a fresh
                // connection, so a rerun starts with a new connection.
                throw new RetryTransactionException(e);
            }
        }
    }
}
