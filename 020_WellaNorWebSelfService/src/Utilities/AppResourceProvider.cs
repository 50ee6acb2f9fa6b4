/*
 * Serves global resources from a ResourceManager built over the executing assembly's embedded
 * resources named "<assembly name>.Resources.<class key>". Key matching is case-insensitive. A
 * null culture falls back to the current UI culture, and a missing resource set yields null rather
 * than an exception. Reading through ResourceReader is not supported.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Web.Compilation;
using System.Globalization;

namespace WellaNor.Web.SelfService.Utilities {
    /// <summary>
    /// Resource provider that properly retrieves resources from compiled assembly resources.
    /// </summary>
    public class AppResourceProvider : IResourceProvider {
        private readonly string resourceClassName;
        private ResourceManager resourceManager;

        public AppResourceProvider(string className) {
            resourceClassName = className;
        }

        public IResourceReader ResourceReader {
            get { throw new NotSupportedException(); }
        }

        public object GetObject(string resourceKey, CultureInfo culture) {
            EnsureResourceManager();
            if(culture == null) {
                culture = CultureInfo.CurrentUICulture;
            }

            try {
                return resourceManager.GetObject(resourceKey, culture);
            } catch(MissingManifestResourceException) {
                return null;
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object,System.Object)")]
        private void EnsureResourceManager() {
            Assembly assembly = Assembly.GetExecutingAssembly();
            // Example: for an assembly named A and class key Strings, the base name is
            // "A.Resources.Strings".
            string baseName = String.Format("{0}.Resources.{1}", assembly.GetName().Name, resourceClassName);
            resourceManager = new ResourceManager(baseName, assembly);
            resourceManager.IgnoreCase = true;
        }
    }
}
