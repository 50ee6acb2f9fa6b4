using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace WellaNor.Cdk.Tooling.Services {
    /// <summary>
    /// Performs background caching of assemblies to enable faster lookup of functions, templates, etc.
    /// </summary>
    public interface IAssemblyCachingService {
        /// <summary>
        /// Directory containing cached DLLs
        /// </summary>
        DirectoryInfo AssemblyCacheDirectory { get; }

        /// <summary>
        /// Assemblies cached in AssemblyCacheDirectory
        /// </summary>
        IList<Assembly> CachedAssemblies { get; }

        /// <summary>
        /// Update the local cache with assemblies from the server
        /// </summary>
        void UpdateCache();
    }
}
