/*
 * Loads a model's context assembly and every repository-stored assembly it references, directly or
 * through other stored assemblies, by writing each stored byte image to a cache directory and
 * loading it from there. CacheAndLoadAssemblyFiles holds a static lock, opens a repository context
 * and finds the context assembly through the model's CLR type. It then starts CacheAndLoad, which
 * writes through WriteToCache, loads the file, appends it to the shared result list and recurses
 * into references. That list is both the result and the record that stops an assembly from being
 * loaded twice.
 */
namespace WellaNor.Repository.Runtime.Common
{
    using System;
    using System.Collections.Generic;
    using System.Data.Objects;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Web;
    using WellaNor.Common.Entity;
    using WellaNor.Common.Tracking;
    using WellaNor.Repository.Runtime.RepositoryModel;

    /// <summary>
    /// Loads a custom model's assemblies, which are stored in the repository, through a file cache.
    /// </summary>
    internal static class AssemblyHelpers
    {
        /// <summary>
        /// Serializes all callers in the process, so two threads never write, delete or load the
        /// same cache file at once.
        /// </summary>
        private static readonly object CacheLock = new object();

        /// <summary>
        /// Writes the model's context assembly and the stored assemblies it references to the
        /// cache directory and loads them.
        /// </summary>
        /// <returns>The loaded assemblies, the context's own first.</returns>
        public static IEnumerable<Assembly> CacheAndLoadAssemblyFiles(Model model)
        {
            var loaded = new List<Assembly>();
            lock (CacheLock)
            {
                string connectionString = ConnectionFactory.GetEntityFrameworkConnectionString(
                    "RepositoryModel.RepositoryModelEntities", ConnectionFactory.GetAdoConnectionString());
                using (var context = new RepositoryModelEntities(connectionString))
                {
                    // Assembly rows are only read, so they are not attached to the context's state
                    // manager; the reference lookups in CacheAndLoad use this same set.
                    context.RepositoryAssemblies.MergeOption = MergeOption.NoTracking;
                    var clrTypeId = model.ClrType.Id;
                    // Include fetches the type's Assembly in the same query; First throws when no
                    // CLR type has the model's id.
                    var contextAssembly = context.ClrTypes.Include("Assembly").First(c => c.Id == clrTypeId).Assembly;
                    CacheAndLoad(context, contextAssembly, loaded);
                }
            }

            return loaded;
        }

        private static void CacheAndLoad(RepositoryModelEntities context, RepositoryAssembly repositoryAssembly, IList<Assembly> loaded)
        {
            if (repositoryAssembly.Content == null)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, RuntimeStrings.AssemblyContentIsNull, repositoryAssembly.FullyQualifiedName));
            }

            Assembly assembly;
            try
            {
                // WriteToCache runs inside the try, so a failed write or delete is wrapped in the
                // same InvalidOperationException as a failed load, with the cause kept as the
                // inner exception.
                assembly = Assembly.LoadFrom(WriteToCache(repositoryAssembly));
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, RuntimeStrings.AssemblyFailedToLoad, repositoryAssembly.FullyQualifiedName), ex);
            }

            // Added before its references are walked, so a cycle ends: if A references B and B
            // references A, loading B finds A already in the list and skips it.
            loaded.Add(assembly);

            // Referenced assemblies the repository holds (and that are not loaded yet) follow.
            foreach (var reference in assembly.GetReferencedAssemblies())
            {
                string referenceName = reference.FullName;
                if (loaded.Any(a => string.Equals(a.FullName, referenceName, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }

                // A reference with no stored row is not written to the cache or loaded here.
                var match = context.RepositoryAssemblies.FirstOrDefault(a => a.FullyQualifiedName == referenceName);
                if (match != null)
                {
                    CacheAndLoad(context, match, loaded);
                }
            }
        }

        /// <summary>
        /// Writes the stored content to the cache directory unless the same bytes are there.
        /// </summary>
        private static string WriteToCache(RepositoryAssembly repositoryAssembly)
        {
            string directory = Path.Combine(HttpRuntime.CodegenDir ?? Path.GetTempPath(), "RepositoryAssemblies");
            Directory.CreateDirectory(directory);
            string fileName = string.IsNullOrEmpty(repositoryAssembly.FileName)
                ? new AssemblyName(repositoryAssembly.FullyQualifiedName).Name + ".dll"
                : Path.GetFileName(repositoryAssembly.FileName);
            string path = Path.Combine(directory, fileName);

            if (File.Exists(path))
            {
                // Identical bytes are reused without rewriting the file.
                if (File.ReadAllBytes(path).SequenceEqual(repositoryAssembly.Content))
                {
                    return path;
                }

                try
                {
                    // A file that cannot be deleted, for example while it is open, is logged as a
                    // warning and the IOException goes on to CacheAndLoad, which wraps it.
                    File.Delete(path);
                }
                catch (IOException ex)
                {
                    Logs.WriteWarningFormatted(RuntimeStrings.FailedToDeleteFileFromRepositoryCache, path, ex.Message);
                    throw;
                }
            }

            File.WriteAllBytes(path, repositoryAssembly.Content);
            return path;
        }
    }
}
