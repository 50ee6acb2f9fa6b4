/*
 * Carries the prerequisite checker's command parameters: the requested components, IIS and
 * database locations, and the management host that the Java installer link is built from. The
 * constructor fills default locations, and ExecuteValidation requires Components and checks each
 * name against ComponentTypes. BuildComponentsList then maps each requested name onto the
 * component group it belongs to, so that each group appears once.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using EvteTo.RaldaVik.ComponentHelper;
using EvteTo.RaldaVik.Utilities;

namespace WellaNor.Tools.PrereqChecker
{
    public class PrereqCheckerParameters : RaldaVikCommandParameters
    {
        #region Constructor

        /// <summary>
        /// Components, WebsiteName, HttpsPort and the management interface host and thumbprint stay
        /// null here, so Components must be supplied and pass validation before BuildComponentsList
        /// is called.
        /// </summary>
        public PrereqCheckerParameters()
        {
            ApplyFixes = false;
            IsUpgrade = false;
            WindowsInstallSource = string.Empty;
            IisLocation = @"C:\Inetpub";
            IisLogLocation = @"C:\Inetpub\Log";
            IisWebsiteLocation = @"C:\Inetpub\WWWRoot";
            DatabaseInstance = @"localhost";
            PowerShellVersion = "3.0";
        }

        #endregion

        #region Public Properties

        public string Components { get; set; }
        public bool ApplyFixes { get; set; }
        public bool IsUpgrade { get; set; }
        public string WebsiteName { get; set; }
        public string HttpsPort { get; set; }
        public string DatabaseInstance { get; set; }
        public string IisLocation { get; set; }
        public string IisLogLocation { get; set; }
        public string IisWebsiteLocation { get; set; }
        public string WindowsInstallSource { get; set; }
        public string PowerShellVersion { get; set; }
        public string VirtualApplianceManagementInterfaceHost { get; set; }
        public string VirtualApplianceManagementInterfaceThumbprint { get; set; }
        public string JavaInstallFileDownloadLink
        {
            get
            {
                // With no host the link is empty rather than null.
                string redirectDownloadLink = string.Empty;
                if (!String.IsNullOrEmpty(VirtualApplianceManagementInterfaceHost))
                {
                    // The relative path begins with "/", so combining it with the base replaces
                    // any path already on the host URI and keeps only its scheme, host and port.
                    var relativeUri = new Uri("/installer/{0}".FormatString("jre-win64.zip"), UriKind.Relative);
                    var baseUri = new Uri(SyntaxHelper.GetValidUri(VirtualApplianceManagementInterfaceHost), relativeUri);
                    redirectDownloadLink = baseUri.AbsoluteUri;
                }
                return redirectDownloadLink;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Builds a deduplicated list of component groups in order of first appearance. For
        /// example, "Database;WebServer Proxy" gives Database mapped to BaseServices (added),
        /// WebServer mapped to BaseServices (already present, skipped) and Proxy mapped to Default
        /// (added), so the result is [BaseServices, Default].
        /// </summary>
        public IList<ComponentTypes> BuildComponentsList()
        {
            List<ComponentTypes> componentListResult = new List<ComponentTypes>();
            // A case-insensitive map, so "database" matches Database.
            var workComponentsMap = BuildPrereqCheckerComponentsMap(true);

            // The separators are comma, semicolon and space, the same ones ExecuteValidation uses.
            var distinctComponents = Components.SplitDistinct(new[] { ",", ";", " " });
            foreach (var componentName in distinctComponents)
            {
                // Names missing from the map add nothing.
                if (workComponentsMap.ContainsKey(componentName))
                {
                    var componentType = workComponentsMap[componentName];
                    // Names mapped to null, such as DemoSetup and NotValid, fail HasValue and add
                    // nothing.
                    if (componentType.HasValue && !componentListResult.Contains(componentType.HasValue == true ? componentType.Value : ComponentTypes.NotValid))
                    {
                        componentListResult.Add(componentType.HasValue == true ? componentType.Value : ComponentTypes.NotValid);
                    }
                }
            }
            return componentListResult;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Base validation runs first, and each result is appended to ValidationOutput rather than
        /// stopping at the first failure.
        /// </summary>
        protected override void ExecuteValidation()
        {
            base.ExecuteValidation();
            var workValidationResult = ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.Components), Components);
            ValidationOutput.Add(workValidationResult);

            //Verify content from Components list is valid
            if (workValidationResult.IsSuccessful)
            {
                var distinctComponents = Components.SplitDistinct(new[] { ",", ";", " " });
                foreach (var componentName in distinctComponents)
                {
                    // Each name is checked against the ComponentTypes enum. A name can therefore
                    // pass here and still produce nothing in BuildComponentsList, because some
                    // names map to null.
                    ValidationOutput.Add(ParameterValidationHelper.VerifyEnumValue(typeof(ComponentTypes), componentName.Trim(), this.GetMemberName(x => x.Components)));
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Maps each component name to the group it is checked under: most server roles fall under
        /// BaseServices, Proxy and WebRole fall under Default, and the ProxyAgent variants fall
        /// under ProxyAgent.
        /// </summary>
        private static Dictionary<string, ComponentTypes?> BuildPrereqCheckerComponentsMap(bool ignoreCaseInKeys)
        {
            // A null comparer makes the dictionary use the default, case-sensitive string
            // comparison.
            IEqualityComparer<string> workComparer = ignoreCaseInKeys ? StringComparer.InvariantCultureIgnoreCase : null;

            return new Dictionary<string, ComponentTypes?>(workComparer)
                {
                    {ComponentTypes.BaseServices.ToString(), ComponentTypes.BaseServices},
                    {ComponentTypes.Database.ToString(), ComponentTypes.BaseServices},
                    {ComponentTypes.WebServer.ToString(), ComponentTypes.BaseServices},
                    {ComponentTypes.ApplicationServer.ToString(), ComponentTypes.BaseServices},
                    {ComponentTypes.ConnectionServer.ToString(), ComponentTypes.BaseServices},
                    {ComponentTypes.vCloudContainer.ToString(), ComponentTypes.BaseServices},
                    {ComponentTypes.SelfServicePortal.ToString(), ComponentTypes.BaseServices},
                    {ComponentTypes.VRMGSoftwareToolKit.ToString(), ComponentTypes.BaseServices},
                    {ComponentTypes.VRMGSoftwareToolKits.ToString(), ComponentTypes.VRMGSoftwareToolKits},

                    {ComponentTypes.Default.ToString(), ComponentTypes.Default},
                    {ComponentTypes.Proxy.ToString(), ComponentTypes.Default},
                    {ComponentTypes.WebRole.ToString(), ComponentTypes.Default},

                    {ComponentTypes.ProxyAgent.ToString(), ComponentTypes.ProxyAgent},
                    {ComponentTypes.ProxyAgentManager.ToString(), ComponentTypes.ProxyAgent},
                    {ComponentTypes.ProxyAgentVCenter.ToString(), ComponentTypes.ProxyAgent},
                    {ComponentTypes.ProxyAgentXenServer.ToString(), ComponentTypes.ProxyAgent},

                    {ComponentTypes.Infrastructure.ToString(), ComponentTypes.Infrastructure},

                    {ComponentTypes.DemoSetup.ToString(), null},
                    {ComponentTypes.NotValid.ToString(), null}
                };
        }

        #endregion

    }

}
