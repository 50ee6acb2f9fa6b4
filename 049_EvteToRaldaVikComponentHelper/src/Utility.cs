namespace EvteTo.RaldaVik.ComponentHelper
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;
    using Microsoft.Win32;

    /// <summary>
    /// Utility class implements helper functions
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// The RaldaVik install path registration key value.
        /// </summary>
        public const string RaldaVikInstallPathRegKeyValue = "InstallRootPath";

        /// <summary>
        /// The agent service registration key.
        /// </summary>
        public const string AgentServiceRegKey = @"SYSTEM\CurrentControlSet\Services";

        /// <summary>
        /// The WAPI root registration key.
        /// </summary>
        public const string WapiRootRegKey = @"SOFTWARE\Wow6432Node\EvteTo, Inc.\EvteTo vCloud Automation Center WAPI";

        /// <summary>
        /// The VCAC root registration key.
        /// </summary>
        public const string VcacRootRegKey = @"SOFTWARE\Wow6432Node\EvteTo, Inc.\EvteTo vCloud Automation Center Server";

        /// <summary>
        /// The DEM root registration key.
        /// </summary>
        public const string DEMRootRegKey = @"SOFTWARE\Wow6432Node\EvteTo, Inc.\EvteTo vCloud Automation Center DEM";

        /// <summary>
        /// The agent root registration key.
        /// </summary>
        public const string AgentRootRegKey = @"SOFTWARE\Wow6432Node\EvteTo, Inc.\EvteTo vCloud Automation Center Agents";

        /// <summary>
        /// The management agent root registration key.
        /// </summary>
        public const string ManagementAgentRootRegKey = @"SOFTWARE\Wow6432Node\EvteTo, Inc.\EvteTo vCloud Automation Center Management Agent";

        /// <summary>
        /// Registry value holding the configured status of a core component
        /// </summary>
        private const string RaldaVikComponentConfiguredStatusRegKeyValue = "ConfiguredStatus";

        /// <summary>
        /// Registry value holding the DEM install directory
        /// </summary>
        private const string DEMInstallPathRegKeyValue = "InstallDir";

        /// <summary>
        /// Registry value holding the DEM role
        /// </summary>
        private const string DEMRoleRegKeyValue = "Role";

        /// <summary>
        /// Registry value holding the DEM name
        /// </summary>
        private const string DEMNameRegKeyValue = "Name";

        /// <summary>
        /// Registry value holding the agent service image path
        /// </summary>
        private const string AgentImagePathRegKeyValue = "ImagePath";

        /// <summary>
        /// Registry value holding the agent type
        /// </summary>
        private const string AgentTypeRegKeyValue = "Type";

        /// <summary>
        /// Registry value holding the agent name
        /// </summary>
        private const string AgentNameRegKeyValue = "Name";

        /// <summary>
        /// Format of the agent service name
        /// </summary>
        private const string AgentServiceName = "EvteTo vCloud Automation Center Agent - {0}";

        /// <summary>
        /// Registry value holding the website name
        /// </summary>
        private const string WebsiteNameRegKeyValue = "WebsiteName";

        /// <summary>
        /// Registry value holding the model manager website name
        /// </summary>
        private const string ModelManagerWebsiteNameRegKeyValue = "WebsiteName";

        /// <summary>
        /// Registry value holding the WAPI website name
        /// </summary>
        private const string WapiWebsiteNameRegKeyValue = "WebsiteName";

        /// <summary>
        /// LogInsight agent service name
        /// </summary>
        private const string LogInsightServiceName = "LogInsightAgentService";

        /// <summary>
        /// LogInsight agent updater service name
        /// </summary>
        private const string LogInsightUpdaterServiceName = "LogInsightAgentUpdaterService";

        /// <summary>
        /// Gets all third party components.
        /// </summary>
        /// <value>The third party components.</value>
        public static ICollection<ThirdPartyComponent> ThirdPartyComponents
        {
            get 
            { 
                // Every read rescans the registry and builds a new list. Third-party entries are
                // created whether or not their service exists, so IsInstalled is what filters them
                // here.
                return GetInstalledComponents().OfType<ThirdPartyComponent>().Where(component => component.IsInstalled).ToList();
            }
        }

        /// <summary>
        /// MSI retrieving function
        /// </summary>
        /// <param name="product">Product key number</param>
        /// <param name="property">Parameter to get</param>
        /// <param name="valueBuf">String buffer</param>
        /// <param name="length">Length of buffer</param>
        /// <returns>0</returns>
        [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass")]
        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern int MsiGetProductInfo(string product, string property, [Out] StringBuilder valueBuf, ref int length);

        /// <summary>
        /// Build the agent product map
        /// </summary>
        /// <returns>Product map</returns>
        public static Dictionary<string, string> BuildAgentProductInstanceMap()
        {
            // Returns the shared static map itself, not a copy; a caller that changes it also
            // changes what GetProductInstance resolves.
            return AgentProductInstanceMap;
        }

        /// <summary>
        /// Build the DEM product map
        /// </summary>
        /// <returns>Product map</returns>
        public static Dictionary<string, string> BuildDemProductInstanceMap()
        {
            // Returns the shared static map itself, not a copy; changes made by a caller are seen
            // by GetProductInstance.
            return DemProductInstanceMap;
        }

        /// <summary>
        /// Gets the root path of installation.
        /// </summary>
        /// <param name="fullPath">Full path to files</param>
        /// <returns>Root path of installation</returns>
        public static string GetRootInstallPath(string fullPath)
        {
            // C:\Program Files (x86)\EvteTo\vCAC Agents\VirtualPowerShell
            // will go to be C:\Program Files (x86)\EvteTo\vCAC Agents
            string retval = String.Empty;
            // Example: "C:\Apps\Agents\Hv\agent.exe" has the directory "C:\Apps\Agents\Hv", which
            // splits into "C:", "Apps", "Agents" and "Hv". Dropping the last part gives
            // "C:\Apps\Agents", so the result is two levels above the given path. A null path or a
            // root such as "C:\" has no directory name, and the split then throws.
            string[] dirs = Path.GetDirectoryName(fullPath).Split(Path.DirectorySeparatorChar);
            // A directory of a single part, such as "Hv" from the relative "Hv\agent.exe", leaves
            // nothing to drop, so the input is returned unchanged.
            if (dirs.Length > 1)
            {
                // The separator is appended to the drive because Path.Combine("C:", "Apps") gives
                // the drive-relative "C:Apps".
                retval = string.Concat(dirs[0], Path.DirectorySeparatorChar);
                // The bound stops one short of the end, so the last directory is left out.
                for (int i = 1; i < (dirs.Length) - 1; i++)
                {
                    retval = Path.Combine(retval, dirs[i]);
                }
            }
            else
            {
                retval = fullPath;
            }

            return retval;
        }

        /// <summary>
        /// Gets the version info from DLL or EXE.
        /// </summary>
        /// <param name="binFile">Filename of binary</param>
        /// <returns>Version string</returns>
        public static string GetVersionInfoFromFile(string binFile)
        {
            // Null is returned for a null name or a missing file rather than throwing, so callers
            // can pass paths that did not resolve.
            if (binFile == null)
            {
                return null;
            }

            if (!File.Exists(binFile))
            {
                return null;
            }

            FileVersionInfo vi = FileVersionInfo.GetVersionInfo(binFile);
            // Surrounding whitespace is trimmed so the text can be parsed as a Version.
            return vi.FileVersion.Trim();
        }

        /// <summary>
        /// Gets the version number from version string.
        /// </summary>
        /// <param name="binFile">Binary file name</param>
        /// <returns>Version number as a string</returns>
        public static Version GetVersionFromFile(string binFile)
        {
            Version versionInfo = null;
            string versionAsString = GetVersionInfoFromFile(binFile);
            // A missing file or a null name leaves the version null; the caller still reports the
            // component.
            if (versionAsString != null)
            {
                // The text must be two to four dot-separated non-negative integers. Anything else,
                // such as a suffix after the numbers, makes the constructor throw instead of
                // yielding null.
                versionInfo = new Version(versionAsString);
            }

            return versionInfo;
        }

        /// <summary>
        /// Gets all the information about the installed agents and function extension managers on a machine.
        /// </summary>
        /// <returns>An array of elements, from which we can get the type, install path and version number</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public static ICollection<ComponentInfo> GetInstalledComponents()
        {
            // Components whose key is absent, still being configured or holding no instances come
            // back as null and add nothing, so the result may be empty but is never null.
            List<ComponentInfo> installedComponents = new List<ComponentInfo>();
            foreach (KeyValuePair<ComponentTypes, string> componentKeyPair in componentToRegistryKeyMap)
            {
                ICollection<ComponentInfo> currentComponents = GetComponentInfo(componentKeyPair.Key, componentKeyPair.Value);
                if (currentComponents != null)
                {
                    installedComponents.AddRange(currentComponents);
                }
            }

            return installedComponents;
        }

        /// <summary>
        /// Gets the information about an installed component.
        /// </summary>
        /// <param name="componentType">Type of component</param>
        /// <returns>Component information</returns>
        public static ICollection<ComponentInfo> GetInstalledComponents(ComponentTypes componentType)
        {
            List<ComponentInfo> installedComponent = new List<ComponentInfo>();
            // Only types that are keys of the map are looked up. Asking for a subtype such as
            // HyperVAgent or DemWorker returns an empty list, so callers must ask for Agent or Dem
            // and filter the result.
            if (componentToRegistryKeyMap.ContainsKey(componentType))
            {
                string registryKey = componentToRegistryKeyMap[componentType];
                ICollection<ComponentInfo> currentEntityComponents = GetComponentInfo(componentType, registryKey);
                if (currentEntityComponents != null)
                {
                    installedComponent.AddRange(currentEntityComponents);
                }
            }

            return installedComponent;
        }

        /// <summary>
        /// Retrieves the management agent component information.
        /// </summary>
        /// <returns>Component informationField.</returns>
        public static ComponentInfo RetrieveManagementAgentComponentInformation()
        {
            // The management agent maps to a single key, so there is at most one entry. The result
            // is null when it is absent or not yet configured.
            return GetInstalledComponents(ComponentTypes.ManagementAgent).FirstOrDefault();
        }

        /// <summary>
        /// Get the installer
        /// </summary>
        /// <param name="instanceName">Instance ID</param>
        /// <returns>Package name on success, empty string on failure</returns>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "EvteTo.RaldaVik.ComponentHelper.Utility.MsiGetProductInfo(System.String,System.String,System.Text.StringBuilder,System.Int32@)")]
        public static string GetInstaller(string instanceName)
        {
            // The buffer size is counted in characters; on return the call replaces length with
            // the length of the value.
            int length = 512;
            StringBuilder buf = new StringBuilder(length);

            // The instance maps hold product codes without braces, while the installer API expects
            // the braced form.
            string subKeyName = "{" + instanceName + "}";

            // Get package name
            MsiGetProductInfo(subKeyName, "LocalPackage", buf, ref length);
            // The result code is not checked; the text is whatever the call wrote into the buffer,
            // and empty if it wrote nothing. "LocalPackage" is the path of the installer package
            // cached on the machine.
            return buf.ToString();
        }

        /// <summary>
        /// Get the product instance ID
        /// </summary>
        /// <param name="productKey">Key</param>
        /// <returns>Product ID for agent or DEM</returns>
        public static string GetProductInstance(string productKey)
        {
            // DEM keys are checked first, but the two maps use distinct key prefixes, so the order
            // does not change the result. Lookups are case-sensitive, an unknown key gives null,
            // and a null key throws.
            if (DemProductInstanceMap.ContainsKey(productKey))
            {
                return DemProductInstanceMap[productKey];
            }
            else if (AgentProductInstanceMap.ContainsKey(productKey))
            {
                return AgentProductInstanceMap[productKey];
            }

            return null;
        }

        /// <summary>
        /// Retrieves the component information for a given registry hive.
        /// </summary>
        /// <param name="componentType">Type of component</param>
        /// <param name="registryKey">Registry key path</param>
        /// <returns>A collection of installed components</returns>
        private static ICollection<ComponentInfo> GetComponentInfo(ComponentTypes componentType, string registryKey)
        {
            ICollection<ComponentInfo> installedComponents = null;
            // A null registry path marks a component that is not found through the registry. Only
            // third-party types take the other branch; any other type with no path yields null.
            if (!string.IsNullOrEmpty(registryKey))
            {
                using (RegistryKey registryRootKey = Registry.LocalMachine.OpenSubKey(registryKey))
                {
                    // A missing key means the component is not installed; null tells callers to
                    // skip it.
                    if (registryRootKey == null)
                    {
                        return null;
                    }
                    
                    switch (componentType)
                    {
                        case ComponentTypes.Database:
                        case ComponentTypes.Website:
                        case ComponentTypes.ModelManagerData:
                        case ComponentTypes.ModelManagerWeb:
                        case ComponentTypes.ManagerService:
                        case ComponentTypes.ManagementAgent:
                        case ComponentTypes.WAPI:
                            {
                                object statusValue = registryRootKey.GetValue(RaldaVikComponentConfiguredStatusRegKeyValue);
                                const int NotConfigured = 0;
                                // Only a stored value of exactly 0 skips the component, and a
                                // missing value counts as configured. A value that does not
                                // convert to an integer, such as non-numeric text, makes Convert
                                // throw.
                                if (statusValue != null && Convert.ToInt32(statusValue, CultureInfo.InvariantCulture) == NotConfigured)
                                {
                                    // When a core component is installed we create the parent registry key in the early installation phase.
                                    // Returning null value means skipping registry keys that are still being configured.
                                    return installedComponents;
                                }

                                ComponentInfo componentInfo = InitializeCoreRaldaVikComponent(componentType, registryRootKey);
                                if (componentInfo != null)
                                {
                                    installedComponents = new List<ComponentInfo>() { componentInfo };
                                }
                            }

                            break;
                        case ComponentTypes.Dem:
                            // DEMs and agents can have several instances, one subkey each, so
                            // these branches return lists and skip the configured-status check.
                            installedComponents = InitializeDemComponent(registryRootKey);
                            break;

                        case ComponentTypes.Agent:
                            installedComponents = InitializeAgentComponent(registryRootKey);
                            break;
                        // Agent and DEM subtypes are not keys of the registry map, so the public
                        // methods never pass them here.
                        default:
                            break;
                    }
                }
            }
            else if (componentType.IsThirdPartyComponent())
            {
                installedComponents = InitializeThirdPartyComponent(componentType);
            }

            // The condition a component was left in is stored under its registry key; a missing
            // value means the normal condition.
            if (installedComponents != null)
            {
                foreach (ComponentInfo component in installedComponents.Where(component => component.RegistryKey != null))
                {
                    component.Condition = ReadComponentCondition(component.RegistryKey);
                }
            }

            return installedComponents;
        }

        /// <summary>
        /// Reads the condition stored under a component's registry key.
        /// </summary>
        /// <param name="registryKey">Registry key path of the component</param>
        /// <returns>The stored condition, or None when there is none</returns>
        private static ComponentCondition ReadComponentCondition(string registryKey)
        {
            using (RegistryKey componentKey = Registry.LocalMachine.OpenSubKey(registryKey))
            {
                ComponentCondition condition;
                string value = componentKey == null ? null : componentKey.GetValue(Utilities.Constants.ComponentConditionRegKey) as string;
                return Enum.TryParse(value, out condition) ? condition : ComponentCondition.None;
            }
        }

        /// <summary>
        /// Initializes the core RaldaVik component.
        /// </summary>
        /// <param name="componentType">Type of component</param>
        /// <param name="rootKey">Registry base key</param>
        /// <returns>Component information</returns>
        private static ComponentInfo InitializeCoreRaldaVikComponent(ComponentTypes componentType, RegistryKey rootKey)
        {
            ComponentInfo managementAgentComponent = null;
            // The cast throws if the stored value is not a string. A missing install path leaves
            // the version null, but the component is still reported.
            string installPath = (string)rootKey.GetValue(RaldaVikInstallPathRegKeyValue);
            Version version = null;
            if (installPath != null && componentMainArtefactFilename.ContainsKey(componentType))
            {
                string binFile = Path.Combine(installPath, componentMainArtefactFilename[componentType]);
                version = GetVersionFromFile(binFile);
            }

            string displayName;
            // Website-type components are shown by their website name, which is null if the value
            // is missing. The rest use a resource string or the enum name, such as
            // "ManagerService".
            if (componentType == ComponentTypes.Website)
            {
                displayName = (string)rootKey.GetValue(WebsiteNameRegKeyValue);
            }
            else if (componentType == ComponentTypes.ModelManagerWeb)
            {
                displayName = (string)rootKey.GetValue(ModelManagerWebsiteNameRegKeyValue);
            }
            else if (componentType == ComponentTypes.WAPI)
            {
                displayName = (string)rootKey.GetValue(WapiWebsiteNameRegKeyValue);
            }
            else if (componentType == ComponentTypes.Database)
            {
                displayName = Resources.DatabaseComponentName;
            }
            else
            {
                displayName = componentType.ToString();
            }

            // Registry key names are full, such as "HKEY_LOCAL_MACHINE\SOFTWARE\...". Stripping
            // the prefix yields a path that Registry.LocalMachine.OpenSubKey accepts again.
            string registryKey = rootKey.Name.Replace(LocalMachineRegKey, string.Empty);
            managementAgentComponent = new ComponentInfo(displayName, componentType, version, installPath, registryKey);
            return managementAgentComponent;
        }

        /// <summary>
        /// Initializes the DEM component.
        /// </summary>
        /// <param name="rootKey">Registry base key</param>
        /// <returns>Component information</returns>
        private static ICollection<ComponentInfo> InitializeDemComponent(RegistryKey rootKey)
        {
            List<ComponentInfo> demComponents = new List<ComponentInfo>();
            // Every subkey is one DEM instance. OpenSubKey gives null if a subkey is gone between
            // listing and opening, and that instance is skipped.
            string[] demRegistryKeys = rootKey.GetSubKeyNames();
            foreach (string demRegistryKey in demRegistryKeys)
            {
                using (RegistryKey demKey = rootKey.OpenSubKey(demRegistryKey))
                {
                    if (demKey == null)
                    {
                        continue;
                    }

                    string demRole = (string)demKey.GetValue(DEMRoleRegKeyValue);
                    // The role comparison is exact and case-sensitive; any other value, or none,
                    // makes the instance a worker.
                    ComponentTypes componentType = demRole == "Orchestrator" ? ComponentTypes.DemOrchestrator : ComponentTypes.DemWorker;

                    string installPath = (string)demKey.GetValue(DEMInstallPathRegKeyValue);
                    if (installPath != null)
                    {
                        // Trailing separators are removed so InstallPath is the same whether the
                        // registry stored "D:\Dem\" or "D:\Dem".
                        installPath = installPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                    }

                    string displayName = (string)demKey.GetValue(DEMNameRegKeyValue);

                    // DEM is an executable file.
                    Version version = null;
                    if (installPath != null)
                    {
                        // The file map holds an entry only under the combined Dem type, not under
                        // DemWorker or DemOrchestrator.
                        string binFile = Path.Combine(installPath, componentMainArtefactFilename[ComponentTypes.Dem]);
                        version = GetVersionFromFile(binFile);
                    }

                    // The path to DEM's registry key.
                    string registryKey = demKey.Name.Replace(LocalMachineRegKey, string.Empty);
                    ComponentInfo demEntity = new ComponentInfo(displayName, componentType, version, installPath, registryKey);
                    demComponents.Add(demEntity);
                }
            }

            // An empty list becomes null to match the null check that callers use to skip a
            // component.
            if (!demComponents.Any())
            {
                return null;
            }

            return demComponents;
        }

        /// <summary>
        /// Initializes third party component.
        /// </summary>
        /// <param name="componentType">Type of component</param>
        /// <returns>Component information</returns>
        private static ICollection<ComponentInfo> InitializeThirdPartyComponent(ComponentTypes componentType)
        {
            // One entry is created per type whether or not its service exists; installed state is
            // decided later through IsInstalled. Unlike the DEM and agent paths, the result is
            // never null.
            var components = new List<ComponentInfo>();

            switch (componentType)
            {
                case ComponentTypes.LogInsight:
                    components.Add(new LogInsightComponent());
                    break;
                case ComponentTypes.LogInsightUpdater:
                    components.Add(new LogInsightUpdaterComponent());
                    break;
                default:
                    break;
            }

            return components;
        }

        /// <summary>
        /// Initializes the agent component.
        /// </summary>
        /// <param name="rootKey">Registry base key</param>
        /// <returns>Component information</returns>
        private static ICollection<ComponentInfo> InitializeAgentComponent(RegistryKey rootKey)
        {
            List<ComponentInfo> agentComponents = new List<ComponentInfo>();
            string[] agentRegistryKeys = rootKey.GetSubKeyNames();
            foreach (string agentRegistryKey in agentRegistryKeys)
            {
                // A try/finally takes the place of a using block. The continue below still runs
                // the finally, so the key is released on every path.
                RegistryKey agentKey = rootKey.OpenSubKey(agentRegistryKey);
                try
                {
                    if (agentKey == null)
                    {
                        continue;
                    }

                    string agentType = (string)agentKey.GetValue(AgentTypeRegKeyValue);
                    // Example: Type "HyperV" becomes "HyperVAgent". An unknown type falls back to
                    // the general Agent value.
                    ComponentTypes componentType = GetAgentComponentType(agentType);

                    string displayName = (string)agentKey.GetValue(AgentNameRegKeyValue);

                    // The agent service's name is derived from the agent's name.
                    string serviceName = string.Format(CultureInfo.InvariantCulture, AgentServiceName, displayName);

                    string imagePath = null;
                    string installPath = null;
                    Version version = null;

                    // A HKLM\SYSTEM\CurrentControlSet\Services\<service name>\ImagePath value holds the path
                    // to the agent binary as well as the binary's parameters.
                    using (RegistryKey serviceKey = Registry.LocalMachine.OpenSubKey(Path.Combine(AgentServiceRegKey, serviceName)))
                    {
                        if (serviceKey != null)
                        {
                            imagePath = (string)serviceKey.GetValue(AgentImagePathRegKeyValue);
                        }
                    }

                    if (imagePath != null)
                    {
                        // Quotes appear when the path contains spaces; Trim removes quote
                        // characters at both ends only.
                        // A quoted path may be followed by parameters, so keep only the quoted part.
                        if (imagePath.StartsWith("\"", StringComparison.Ordinal))
                        {
                            int closingQuote = imagePath.IndexOf('"', 1);
                            if (closingQuote > 0)
                            {
                                imagePath = imagePath.Substring(1, closingQuote - 1);
                            }
                        }

                        imagePath = imagePath.Trim('"');
                        // DirectoryName is the folder holding the binary, such as
                        // "C:\Apps\Agents\Hv" for "C:\Apps\Agents\Hv\agent.exe". The file does not
                        // have to exist.
                        installPath = new FileInfo(imagePath).DirectoryName;
                        version = GetVersionFromFile(imagePath);
                    }

                    // The path to the agent's registry key.
                    string registryKey = agentKey.Name.Replace(LocalMachineRegKey, string.Empty);

                    // Add the agent to the list of installed components
                    ComponentInfo agentEntity = new ComponentInfo(displayName, componentType, version, installPath, registryKey);
                    agentComponents.Add(agentEntity);
                }
                finally
                {
                    // Dispose the agent key.
                    if (agentKey != null)
                    {
                        agentKey.Dispose();
                    }
                }
            }

            // An empty list becomes null to match the null check that callers use to skip a
            // component.
            if (!agentComponents.Any())
            {
                return null;
            }

            return agentComponents;
        }

        /// <summary>
        /// Retrieves a component type from an agent type in the component tree.
        /// </summary>
        /// <param name="agentType">The agent type we want to retrieve a component type for</param>
        /// <returns>The retrieved component type</returns>
        private static ComponentTypes GetAgentComponentType(string agentType)
        {
            ComponentTypes agentComponentType;
            string componentTypeName = string.Format(CultureInfo.InvariantCulture, "{0}Agent", agentType);
            // The parse ignores case. A missing Type value yields "Agent", which parses to the
            // combined Agent value anyway.
            if (!Enum.TryParse<ComponentTypes>(componentTypeName, true, out agentComponentType))
            {
                // If the agent type is unknown just use the base agent one.
                agentComponentType = ComponentTypes.Agent;
            }

            return agentComponentType;
        }

        /// <summary>
        /// Map for registry key for each component
        /// </summary>
        private static Dictionary<ComponentTypes, string> componentToRegistryKeyMap = new Dictionary<ComponentTypes, string>()
        {
            { ComponentTypes.Database, Path.Combine(VcacRootRegKey, "Database") }, 
            { ComponentTypes.Website, Path.Combine(VcacRootRegKey, "Website") }, 
            { ComponentTypes.ModelManagerData, Path.Combine(VcacRootRegKey, "ModelManagerData") }, 
            { ComponentTypes.ModelManagerWeb, Path.Combine(VcacRootRegKey, "ModelManagerWeb") }, 
            { ComponentTypes.ManagerService, Path.Combine(VcacRootRegKey, "ManagerService") }, 
            { ComponentTypes.ManagementAgent, ManagementAgentRootRegKey },
            { ComponentTypes.Dem, DEMRootRegKey },
            { ComponentTypes.WAPI, Path.Combine(WapiRootRegKey, "WAPI") },
            { ComponentTypes.Agent, AgentRootRegKey },
            { ComponentTypes.LogInsight, null },
            { ComponentTypes.LogInsightUpdater, null }
        };

        /// <summary>
        /// Map for main file name for each component for the main goal of determining its version
        /// </summary>
        private static Dictionary<ComponentTypes, string> componentMainArtefactFilename = new Dictionary<ComponentTypes, string>()
        {
            { ComponentTypes.Database, @"sqlcmd.exe" },
            { ComponentTypes.ManagerService, @"WellaNor.Core.Common.dll" },
            { ComponentTypes.Website, @"bin\WellaNor.Core.Common.dll" },
            { ComponentTypes.ModelManagerData, @"WellaNor.Core.Common.dll" },
            { ComponentTypes.ModelManagerWeb, @"bin\WellaNor.Core.Common.dll" },
            { ComponentTypes.WAPI, @"bin\WellaNor.Core.Common.dll" },
            { ComponentTypes.ManagementAgent, @"WellaNor.Core.Common.dll" },
            { ComponentTypes.Dem, @"WellaNor.Core.Common.dll" }
        };

        /// <summary>
        /// Local machine key
        /// </summary>
        private const string LocalMachineRegKey = @"HKEY_LOCAL_MACHINE\";

        /// <summary>
        /// Maps DEM instance keys, numbered 01 to 25 with two digits, to installer product codes
        /// stored without braces; GetInstaller adds the braces. The field is readonly but the
        /// dictionary contents are not, and BuildDemProductInstanceMap hands out this same
        /// instance.
        /// </summary>
        private static readonly Dictionary<string, string> DemProductInstanceMap = new Dictionary<string, string>()
                                                                {
                                                                    { "DemInstanceId01", "BFEF7961-D090-401E-B123-10D426AAD99E" },
                                                                    { "DemInstanceId02", "60048DB8-8063-45B1-BC98-1BA736631A32" },
                                                                    { "DemInstanceId03", "859CF89F-D3A4-4045-A17B-33033B3BABEF" },
                                                                    { "DemInstanceId04", "EA592D6B-8A89-4051-9B48-7B26A9E9C1ED" },
                                                                    { "DemInstanceId05", "B693137D-BB98-407B-A46D-94D833DBA5CF" },
                                                                    { "DemInstanceId06", "394C23C0-F30C-4A70-A8AC-A29234BC2696" },
                                                                    { "DemInstanceId07", "4AD3F77A-03DF-4C9B-8813-DDD965378236" },
                                                                    { "DemInstanceId08", "E2339E5E-E46C-40F5-A08B-7969D3E1DCC3" },
                                                                    { "DemInstanceId09", "4B0C6F00-22D9-43DA-AD2F-13195E03048C" },
                                                                    { "DemInstanceId10", "E6D5405E-3C33-42B9-866D-EB5BDCEA9CF1" },
                                                                    { "DemInstanceId11", "4F429B12-8817-4364-A952-E9228C4533CD" },
                                                                    { "DemInstanceId12", "91D55C48-B671-4228-8F97-D0D3CD996A6C" },
                                                                    { "DemInstanceId13", "BB8DE170-3045-4D13-BA20-F9B55491C673" },
                                                                    { "DemInstanceId14", "F7B79E29-569E-40D4-8733-5FC131738039" },
                                                                    { "DemInstanceId15", "FEE40FC8-8A05-4B85-A54A-6AC9E32EE490" },
                                                                    { "DemInstanceId16", "8E56EBA6-C348-4DAE-82A9-7DAD24F42827" },
                                                                    { "DemInstanceId17", "6C21A1ED-1392-488C-9472-6BA710EC675F" },
                                                                    { "DemInstanceId18", "3B4C248F-A68E-4347-9DB3-FBE9C6597AA2" },
                                                                    { "DemInstanceId19", "9F07E786-5B10-436D-A59D-D468FA822CAA" },
                                                                    { "DemInstanceId20", "372140A0-400D-46A1-8E79-8EF2D939004C" },
                                                                    { "DemInstanceId21", "54901B23-5A46-4460-93FB-AABEF1E7F80D" },
                                                                    { "DemInstanceId22", "4198BEBB-D70F-4D58-AD8D-2F8499524C3D" },
                                                                    { "DemInstanceId23", "E2E6CFC1-85D6-4DC9-ACF9-21C95AB58500" },
                                                                    { "DemInstanceId24", "F32846B5-AE97-4292-8E00-2827BABAF8E0" },
                                                                    { "DemInstanceId25", "04B52137-1739-45F2-8031-2B39C8ECF0A7" }
                                                                };

        /// <summary>
        /// Agent counterpart of the DEM map, with the same layout: keys numbered 01 to 25, product
        /// codes without braces, and the same instance handed out by BuildAgentProductInstanceMap.
        /// </summary>
        private static readonly Dictionary<string, string> AgentProductInstanceMap = new Dictionary<string, string>()
                                                                 {
                                                                    { "VrmAgentInstanceId01", "EB6F4399-88D9-4CCE-A873-6DFC3FD9441D" },
                                                                    { "VrmAgentInstanceId02", "72824E4C-33A2-4490-A39D-F541B63D3CA6" },
                                                                    { "VrmAgentInstanceId03", "BD9FF217-E214-4C87-A0EC-A8736AF415F3" },
                                                                    { "VrmAgentInstanceId04", "6DD613F7-C94A-4FA4-858E-8D50CF288A98" },
                                                                    { "VrmAgentInstanceId05", "29B64C2F-DBEF-4A77-94AD-5524320CB140" },
                                                                    { "VrmAgentInstanceId06", "997CA7C1-8AF6-412A-B6DE-39281235C645" },
                                                                    { "VrmAgentInstanceId07", "72BC651E-5BFD-43C5-A91B-DFE805A3E16D" },
                                                                    { "VrmAgentInstanceId08", "F85E0014-345D-4310-AFFE-2144F8507D58" },
                                                                    { "VrmAgentInstanceId09", "6BAEEE7A-460B-4E6A-A30B-F25A4CC69102" },
                                                                    { "VrmAgentInstanceId10", "06F673BB-F2F1-4B2B-8656-A2C389DA4725" },
                                                                    { "VrmAgentInstanceId11", "97266818-B728-439C-9446-5DE08A146187" },
                                                                    { "VrmAgentInstanceId12", "B170D6A2-32FF-4965-A58F-BC9C85DA0C8F" },
                                                                    { "VrmAgentInstanceId13", "894D4ABC-8681-40F4-8B44-53E3CFFF949C" },
                                                                    { "VrmAgentInstanceId14", "81927DDA-2201-444D-84CB-DEFAD215805B" },
                                                                    { "VrmAgentInstanceId15", "2687D551-2FF7-4AB2-A252-09BAB21FB0CF" },
                                                                    { "VrmAgentInstanceId16", "C459DA6F-9F15-4162-9CAE-C979A5F8C26F" },
                                                                    { "VrmAgentInstanceId17", "C901F072-09D2-466E-848A-435B1EFFEBF8" },
                                                                    { "VrmAgentInstanceId18", "BF080DE9-1F96-4570-9309-09DF0CF3E147" },
                                                                    { "VrmAgentInstanceId19", "1099B7F1-6D4F-49FE-B170-0AFB2FBEE2F4" },
                                                                    { "VrmAgentInstanceId20", "1AEE7F1A-852C-42A6-A819-5C0C9704FB6C" },
                                                                    { "VrmAgentInstanceId21", "25B9A5CD-1C02-4529-B65B-96BD84FFC27B" },
                                                                    { "VrmAgentInstanceId22", "CC17CC21-452E-4EF7-9CDA-19C11A0DC5EE" },
                                                                    { "VrmAgentInstanceId23", "DFB287E5-D7F0-4E82-BAB6-F49EAA070F87" },
                                                                    { "VrmAgentInstanceId24", "5368931F-0B3A-4249-BD82-39599D0E4DE4" },
                                                                    { "VrmAgentInstanceId25", "64945B12-84BB-40BB-9864-20C45A4F73D0" }
                                                                };
    }
}
