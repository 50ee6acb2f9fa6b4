using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;

namespace WellaNor.Web.SelfService.Utilities {
    public static class AssemblyInfoHelper {
        
        #region Private Constants
        private const string AlphaMarkerProductNameSuffix = "alpha";
        private const string BetaMarkerProductNameSuffix = "beta";
        #endregion

        #region Private Members
        private static string title;
        private static string productName;
        private static System.Version version;
        private static string trademarks;
        private static string copyright;
        private static string informationalVersion;
        private static string informationalVersionShort;
        private static string fileVersion;
        #endregion

        #region Title
        public static string Title {
            get {
                // Null means not yet loaded. A missing attribute or a null Title is cached as an
                // empty string, so the attribute is read once.
                if(title == null) {
                    AssemblyTitleAttribute attribute = GetAssemblyAttribute<AssemblyTitleAttribute>();
                    title = attribute != null ? (attribute.Title ?? string.Empty) : string.Empty;
                }
                return title;
            }
        }
        #endregion

        #region Product Name
        public static string ProductName {
            get {
                if(productName == null) {
                    AssemblyProductAttribute attribute = GetAssemblyAttribute<AssemblyProductAttribute>();
                    productName = attribute != null ? (attribute.Product ?? string.Empty) : string.Empty;
                }

                return productName;
            }
        }
        #endregion

        #region Version
        public static System.Version Version {
            get {
                //If not already initialized, get version
                if(version == null) {
                    //Attempt to parse version string, fall back to an empty version if it fails
                    if(!System.Version.TryParse(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion, out version)) {
                        // The fallback new Version() is 0.0 with Build and Revision both set to
                        // -1.
                        version = new System.Version();
                    }
                }
                return version;
            }
        }
        #endregion

        #region File Version
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object,System.Object)")]
        public static string FileVersion {
            get {
                if(fileVersion == null) {
                    AssemblyFileVersionAttribute attribute = GetAssemblyAttribute<AssemblyFileVersionAttribute>();
                    // Only the attribute's Version string is cached. The returned value is
                    // recomposed on each call.
                    fileVersion = attribute.Version;
                }

                return string.Format("{0}.{1}", InformationalVersion, fileVersion);
            }
        }
        #endregion

        #region Informational Version Short
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object,System.Object)")]
        public static string InformationalVersionShort {
            get {
                if(informationalVersionShort == null) {
                    informationalVersionShort = string.Format("{0}.{1}", Version.Major, Version.Minor);
                }
                return informationalVersionShort;
            }
        }
        #endregion

        #region Informational Version
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object,System.Object)")]
        public static string InformationalVersion {
            get {
                if(informationalVersion == null) {
                    if(Version.Build > 0) {
                        informationalVersion = string.Format(CultureInfo.CurrentCulture, "{0} SP{1} Build {2}", InformationalVersionShort, Version.Build, Version.Revision);
                    } else {
                        informationalVersion = string.Format(CultureInfo.CurrentCulture, "{0} Build {1}", InformationalVersionShort, Version.Revision);
                    }
                }
                return informationalVersion;
            }
        }
        #endregion

        #region Copyright
        public static string Copyright {
            get {
                if(copyright == null) {
                    AssemblyCopyrightAttribute attribute = GetAssemblyAttribute<AssemblyCopyrightAttribute>();
                    // When the attribute is absent, an empty string is cached.
                    copyright = attribute != null ? attribute.Copyright : string.Empty;
                }
                return copyright;
            }
        }
        #endregion

        #region Trademarks
        public static string Trademarks {
            get {
                if(trademarks == null) {
                    AssemblyTrademarkAttribute attribute = GetAssemblyAttribute<AssemblyTrademarkAttribute>();
                    trademarks = attribute != null ? attribute.Trademark : string.Empty;
                }
                return trademarks;
            }
        }
        #endregion

        #region GetAssemblyAttribute
        private static TAttribute GetAssemblyAttribute<TAttribute>() where TAttribute : System.Attribute {
            // Attribute.GetCustomAttribute returns null when the attribute is absent and throws
            // AmbiguousMatchException when more than one is present.
            return (TAttribute)System.Attribute.GetCustomAttribute(typeof(AssemblyInfoHelper).Assembly, typeof(TAttribute));
        }
        #endregion
    }
}
