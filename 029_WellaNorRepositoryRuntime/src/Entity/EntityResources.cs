namespace WellaNor.Common.Entity
{
    using System;
    using System.Data.Entity;
    using System.Linq;

    /// <summary>
    /// Mono's System.Data.Entity ships without its embedded resources: its schemas are handed to it
    /// from the Entity Framework package (resources of the same names), its SqlClient provider
    /// manifest from this assembly (the package's names store types it does not know). A program
    /// that reads model metadata calls <see cref="Register"/> at its start. Where the framework
    /// assembly holds its own resources, the handler is never asked.
    /// </summary>
    public static class EntityResources
    {
        public static void Register()
        {
            AppDomain.CurrentDomain.ResourceResolve += (sender, e) =>
                e.RequestingAssembly == null || e.RequestingAssembly.GetName().Name != "System.Data.Entity" ? null
                    : new[] { typeof(EntityResources).Assembly, typeof(DbContext).Assembly }.FirstOrDefault(a => a.GetManifestResourceInfo(e.Name) != null);
        }
    }
}
