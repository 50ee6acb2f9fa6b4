/*
 * Settings for the model manager data component, carrying license keys and a passphrase that JSON
 * serialization leaves out. Building from an installed component throws whenever the base found no
 * version, with no install folder check first.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using ComponentHelper;

    public class ManagementModelDataInstallSettings : InstallBasicServerSettings
    {
        public ManagementModelDataInstallSettings()
        {
            // Both constructors create the list, so LicenseKeys is not null after either of them.
            this.LicenseKeys = new List<string>();
            ComponentType = ComponentTypes.ModelManagerData;
        }

        public ManagementModelDataInstallSettings(ComponentInfo component)
            : base(component)
        {
            this.LicenseKeys = new List<string>();
            if (Version == null)
            {
                throw new InvalidOperationException(CommonStrings.NeededInstallationFilesMissingMessage);
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        public List<string> LicenseKeys { get; private set; }

        [Newtonsoft.Json.JsonIgnore]
        public string Passphrase { get; set; }

        /// <summary>
        /// Joins the keys with semicolons and drops the final one, e.g. A and B give "A;B;" then
        /// "A;B"; no keys give an empty string.
        /// </summary>
        public string GetLicenseKeyAsCsv
        {
            get
            {
                StringBuilder result = new StringBuilder(1000);
                foreach (string key in this.LicenseKeys)
                {
                    result.Append(key).Append(";");
                }

                string csv = result.ToString();
                if (csv.Length > 0)
                {
                    csv = csv.Substring(0, csv.Length - 1);
                }

                return csv;
            }
        }
    }
}
