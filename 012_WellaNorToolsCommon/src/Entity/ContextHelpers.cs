namespace WellaNor.Common.Entity
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.EntityClient;
    using System.Data.Metadata.Edm;
    using System.Data.Objects;
    using System.Data.SqlClient;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Xml;
    using System.Xml.Linq;
    using WellaNor.Tools.Common;

    /// <summary>
    /// Finds the model contexts (ObjectContext or DbContext) in a model assembly, reads their
    /// conceptual metadata and creates them on a SQL Server connection.
    /// </summary>
    public static class ContextHelpers
    {
        /// <summary>
        /// Returns the public, non-abstract ObjectContext and DbContext types of the assembly.
        /// </summary>
        public static IEnumerable<Type> GetContextTypesFromAssembly(Assembly assembly)
        {
            return assembly.GetExportedTypes()
                .Where(t => !t.IsAbstract && (typeof(ObjectContext).IsAssignableFrom(t) || typeof(DbContext).IsAssignableFrom(t)))
                .ToList();
        }

        /// <summary>
        /// Returns the context named <paramref name="model"/> (simple or full name); with no name,
        /// the assembly's only context. Null when there is no such context, or no name is given and
        /// the assembly holds several.
        /// </summary>
        public static Type GetContextTypeFromAssembly(Assembly assembly, string model)
        {
            var types = GetContextTypesFromAssembly(assembly);
            if (string.IsNullOrEmpty(model))
            {
                return types.Count() == 1 ? types.First() : null;
            }

            return types.FirstOrDefault(t => t.Name == model || t.FullName == model);
        }

        /// <summary>
        /// Returns a workspace holding the conceptual model of the context: from the .csdl resources
        /// of its assembly, or for a code-first DbContext from the model it builds on the given
        /// database.
        /// </summary>
        public static MetadataWorkspace GetMetadataWorkspace(Type contextType, string server, string catalog, string userName, string password)
        {
            var assembly = contextType.Assembly;
            var schemas = assembly.GetManifestResourceNames()
                .Where(name => name.EndsWith(".csdl", StringComparison.OrdinalIgnoreCase))
                .Select(name => { using (var stream = assembly.GetManifestResourceStream(name)) { return XElement.Load(stream); } })
                .ToList();

            if (schemas.Count == 0)
            {
                if (!typeof(DbContext).IsAssignableFrom(contextType))
                {
                    throw Diagnostics.InvalidOperationException(ToolStrings.NoModelFoundInAssembly, assembly.Location);
                }

                var edmx = new XDocument();
                using (var context = (DbContext)Activator.CreateInstance(contextType, GetAdoConnectionString(server, catalog, userName, password)))
                using (var writer = edmx.CreateWriter())
                {
                    EdmxWriter.WriteEdmx(context, writer);
                }

                schemas = edmx.Descendants().Where(e => e.Name.LocalName == "Schema" && e.Parent.Name.LocalName == "ConceptualModels").ToList();
            }

            var workspace = new MetadataWorkspace();
            workspace.RegisterItemCollection(new EdmItemCollection(schemas.Select(s => s.CreateReader())));
            return workspace;
        }

        /// <summary>
        /// Creates the context on the given database and returns its object context: for a
        /// DbContext the one it wraps (Entity Framework 6), otherwise the ObjectContext itself,
        /// built from the embedded metadata. The caller disposes it.
        /// </summary>
        public static dynamic CreateObjectContextFromType(Type contextType, string server, string catalog, string userName, string password)
        {
            var connectionString = GetAdoConnectionString(server, catalog, userName, password);
            if (typeof(DbContext).IsAssignableFrom(contextType))
            {
                var context = (DbContext)Activator.CreateInstance(contextType, connectionString);
                return ((IObjectContextAdapter)context).ObjectContext;
            }

            var resources = contextType.Assembly.GetManifestResourceNames()
                .Where(r => r.EndsWith(".csdl", StringComparison.OrdinalIgnoreCase) || r.EndsWith(".ssdl", StringComparison.OrdinalIgnoreCase) || r.EndsWith(".msl", StringComparison.OrdinalIgnoreCase))
                .Select(r => string.Format(CultureInfo.InvariantCulture, "res://*/{0}", r));
            var workspace = new MetadataWorkspace(resources, new[] { contextType.Assembly });
            return (ObjectContext)Activator.CreateInstance(contextType, new EntityConnection(workspace, new SqlConnection(connectionString)));
        }

        static string GetAdoConnectionString(string server, string catalog, string userName, string password)
        {
            return ConnectionFactory.GetAdoConnectionString(server, catalog, false, userName, password);
        }
    }
}
