using System.Data;
using System.Data.Objects;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using WellaNor.Common.Entity;
using WellaNor.Repository.Runtime.CoreModel;
using WellaNor.Repository.Runtime.RepositoryModel;
using WellaNor.Repository.Runtime.TrackingModel;
using Xunit;

namespace WellaNor.Repository.Runtime.Tests
{
    public class ModelMappingTests
    {
        /// <summary>
        /// Each model's context is built from the connection string the runtime makes
        /// ("metadata=res://*/&lt;Model&gt;.&lt;Container&gt;.csdl|.ssdl|.msl"): its query compiles to
        /// SQL over the mapped tables, and running it goes on to open SQL Server (nothing listens).
        /// </summary>
        [Fact]
        public void EachModelLoadsItsMappingAndItsQueryGoesToSqlServer()
        {
            // Mono's System.Data.Entity lacks its own schemas and SqlClient manifest: the tools' start hands them over.
            EntityResources.Register();
            string ado = ConnectionFactory.GetAdoConnectionString("127.0.0.1," + UnusedPort(), "vCAC", false, "sa", "secret", 5);

            using (var context = new RepositoryModelEntities(ConnectionFactory.GetEntityFrameworkConnectionString("RepositoryModel.RepositoryModelEntities", ado)))
            {
                // RepositoryRuntime.LoadModels
                AssertReachesSqlServer(context.Models.Include("ClrType").Include("Entities"), "[WellaNor.RepositoryModel].[Entities]");
            }

            using (var context = new CoreModelEntities(ConnectionFactory.GetEntityFrameworkConnectionString("CoreModel.CoreModelEntities", ado)))
            {
                // RegistrationDataDB: the items of the "Installation" group's "Cafe" subgroup
                AssertReachesSqlServer(
                    context.GlobalPropertyItems.Where(i => i.GlobalPropertySubGroup.Name == "Cafe" && i.GlobalPropertySubGroup.GlobalPropertyGroup.Name == "Installation"),
                    "[WellaNor.CoreModel].[GlobalPropertyGroup]");
            }

            using (var context = new TrackingModelEntities(ConnectionFactory.GetEntityFrameworkConnectionString("TrackingModel.TrackingModelEntities", ado)))
            {
                AssertReachesSqlServer(context.AuditLogItems.Include("AuditLogItemProperties").Where(i => i.TrackingSource.Name == "Repository"), "[WellaNor.TrackingModel].[AuditLogItemProperties]");
            }
        }

        private static void AssertReachesSqlServer<T>(IQueryable<T> query, string table)
        {
            Assert.Contains(table, ((ObjectQuery)query).ToTraceString());
            var e = Assert.Throws<EntityException>(() => query.ToList());
            Assert.IsType<SqlException>(e.InnerException);
        }

        private static int UnusedPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
