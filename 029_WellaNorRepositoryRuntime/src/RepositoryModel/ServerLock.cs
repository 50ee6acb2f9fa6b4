namespace WellaNor.Repository.Runtime.RepositoryModel
{
    using System;
    using System.Data.Objects;
    using System.Data.SqlClient;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Takes update locks on the rows a query selects, inside the ambient transaction, the way a
    /// SELECT ... FOR UPDATE would: other sessions that lock the same rows wait until the
    /// transaction ends.
    /// </summary>
    /// <typeparam name="T">The entity whose rows are locked.</typeparam>
    internal class ServerLock<T> where T : class
    {
        private static readonly Regex ExtentAlias = new Regex(@"(AS \[Extent\d+\])", RegexOptions.Compiled);

        private readonly ObjectContext context;

        private readonly IQueryable query;

        public ServerLock(ObjectContext context, IQueryable query)
        {
            this.context = context;
            this.query = query;
        }

        /// <summary>
        /// Runs the query's SQL with UPDLOCK and ROWLOCK hints on every table it reads.
        /// </summary>
        public void Execute()
        {
            var objectQuery = this.query as ObjectQuery;
            if (objectQuery == null)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "The lock query on {0} is not an Entity Framework query.", typeof(T).Name));
            }

            string sql = ExtentAlias.Replace(objectQuery.ToTraceString(), "$1 WITH (UPDLOCK, ROWLOCK)");
            object[] parameters = objectQuery.Parameters.Select(p => (object)new SqlParameter(p.Name, p.Value ?? DBNull.Value)).ToArray();

            this.context.ExecuteStoreCommand(sql, parameters);
        }
    }
}
