/*
 * Wraps a WMI connection to one namespace on a host and offers helpers to query, relate and invoke
 * WMI objects for Hyper-V management. Constructors either connect a new ManagementScope from
 * credentials or from a host and namespace, or adopt an already built scope without connecting it.
 * Method calls go through ExecuteWmiCallAndWaitForCompletion. It turns name/value pairs into input
 * parameters, converts paths and time spans to strings, invokes the method and, when the call
 * starts a job, polls that job until it ends. Query helpers build WQL text and return collections
 * or single objects, throwing ArgumentOutOfRangeException when they need an exact count and do not
 * get it. A second scope for the common information model namespace on the same server is created
 * on first use and cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Resources;
using System.Text;
using System.Threading;
using WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class WmiManagerService
    {
        /// <summary>
        /// Credentials used when this class builds a scope. For an adopted scope it is that scope's
        /// Options.
        /// </summary>
        private readonly ConnectionOptions _connectionOptions = null;
        /// <summary>
        /// Scope for the namespace given at construction. Every query, class lookup and method call
        /// here uses it.
        /// </summary>
        private ManagementScope _managementScope = null;
        /// <summary>
        /// Filled by GetCachedCommonManagementScope and null until CommonManagementScope is first
        /// read.
        /// </summary>
        private ManagementScope _commonManagementScope = null;

        public ConnectionOptions ConnectionOptions
        {
            get { return _connectionOptions; }
        }

        public ManagementScope ManagementScope
        {
            get { return _managementScope; }
        }

        /// <summary>
        /// On first use, connects a scope to the common information model namespace with the main
        /// scope's options and server, so both point at the same host. Later calls return the same
        /// instance.
        /// </summary>
        private ManagementScope GetCachedCommonManagementScope()
        {
            if (_commonManagementScope == null)
            {
                _commonManagementScope = GetManagementScope(ManagementScope.Options, ManagementScope.Path.Server,
                                                            WmiNamespaces.CommonInformationModel);
            }

            return _commonManagementScope;
        }

        protected ManagementScope CommonManagementScope
        {
            get { return GetCachedCommonManagementScope(); }
        }

        /// <summary>
        /// Builds a UNC-style WMI path. For host "h1" and namespace "root\virtualization" the
        /// result is "\\h1\root\virtualization".
        /// </summary>
        private static string FormManagementPath(string hostname, string wmiNamespace)
        {
            var wmiManagementPath = string.Format(@"\\{0}\{1}", hostname, wmiNamespace);

            return wmiManagementPath;
        }

        /// <summary>
        /// Connects right away through Initialize, so an unreachable host or rejected credentials
        /// surface in the constructor.
        /// </summary>
        public WmiManagerService(string username, string password, string hostname, string wmiNamespace)
        {
            _connectionOptions = new ConnectionOptions { Username = username, Password = password };
            var wmiManagementPath = FormManagementPath(hostname, wmiNamespace);

            Initialize(new ManagementPath(wmiManagementPath) );
        }

        public WmiManagerService(ConnectionOptions connectionOptions, string hostname, string wmiNamespace)
        {
            _connectionOptions = connectionOptions;
            var wmiManagementPath = FormManagementPath(hostname, wmiNamespace);

            Initialize(new ManagementPath(wmiManagementPath));
        }

        public static ManagementScope GetManagementScope(ConnectionOptions connectionOptions, string hostname, string wmiNamespace)
        {
            var wmiManagementPath = FormManagementPath(hostname, wmiNamespace);

            return InitializeManagementScope(new ManagementPath(wmiManagementPath), connectionOptions);
        }

        /// <summary>
        /// Same as the host/namespace constructor, but takes a ready-made path.
        /// </summary>
        public WmiManagerService(string username, string password, ManagementPath managementPath)
        {
            _connectionOptions = new ConnectionOptions { Username = username, Password = password };

            Initialize(managementPath);
        }

        /// <summary>
        /// Adopts the scope as it is and does not call Connect. Its Options become
        /// ConnectionOptions, and its server is later reused for the common scope.
        /// </summary>
        public WmiManagerService(ManagementScope managementScope)
        {
            _managementScope = managementScope;
            _connectionOptions = managementScope.Options;
        }

        /// <summary>
        /// First connects with the supplied options. If that throws a ManagementException, it
        /// retries the same path with no options, which connects as the current process identity. A
        /// failure in the retry propagates to the caller.
        /// </summary>
        static ManagementScope InitializeManagementScope(ManagementPath managementPath, ConnectionOptions connectionOptions)
        {
            ManagementScope managementScope;
            try
            {
                managementScope = new ManagementScope(managementPath, connectionOptions);
                managementScope.Connect();
            }
            catch (ManagementException)
            {
                managementScope = new ManagementScope(managementPath);
                managementScope.Connect();
            }

            return managementScope;
        }

        void Initialize(ManagementPath managementPath)
        {
            _managementScope = InitializeManagementScope(managementPath, _connectionOptions);
        }

        /// <summary>
        /// Interprets the ReturnValue of a Hyper-V method. Completed returns at once, Started means
        /// a job was queued and must be polled, and any other code is an error.
        /// </summary>
        public virtual void WaitForJobToComplete(ManagementBaseObject outParameters)
        {
            var returnValue = (WmiReturnValue)outParameters["ReturnValue"];

            switch (returnValue)
            {
                case WmiReturnValue.Completed:
                    return;
                case WmiReturnValue.Started:
                    // The "Job" output parameter holds the WMI path of the job object, which is
                    // bound in the main scope.
                    string jobPath = (string)outParameters["Job"];
                    ManagementObject job = new ManagementObject(ManagementScope, new ManagementPath(jobPath), null);
                    WmiJobState jobState;

                    // Polls every two seconds while the job is Starting or Running, with no
                    // overall time limit. Get re-reads the job each time so that JobState is
                    // current.
                    do
                    {
                        Thread.Sleep(TimeSpan.FromSeconds(2));
                        job.Get();
                        jobState = (WmiJobState)job["JobState"];
                    } while (jobState == WmiJobState.Starting || jobState == WmiJobState.Running);

                    // Any final state other than Completed becomes an ApplicationException whose
                    // message is "[ErrorCode] ErrorDescription", taken from the job.
                    if (jobState != WmiJobState.Completed)
                    {
                        string jobStateError = string.Format("[{0}] {1}", job["ErrorCode"], job["ErrorDescription"]);
                        throw new ApplicationException(jobStateError);
                    }

                    return;

                // A code that is neither Completed nor Started is reported with its numeric value
                // and enum name, using the WmiHyperVCallFailed format string.
                default:
                    {
                        string message = string.Format(Resources.WmiHyperVCallFailed, (uint)returnValue,
                                                       ((WmiReturnValue)returnValue).ToString());
                        throw new ArgumentException(message);
                    }
            }
        }

        /// <summary>
        /// Arguments alternate name and value, for example ("ComputerSystem", path,
        /// "SystemSettingData", text). Names must be strings, an odd count throws
        /// IndexOutOfRangeException, and a repeated name keeps its last value.
        /// </summary>
        public ManagementBaseObject ExecuteWmiCallAndWaitForCompletion(
            ManagementBaseObject instance, string methodName, params object[] arguments)
        {
            var dictArgs = new Dictionary<string, object>();
            for (int i = 0; i < arguments.Length; i += 2)
            {
                dictArgs[(string)arguments[i]] = arguments[i + 1];
            }
            return ExecuteWmiCallAndWaitForCompletion(instance, methodName, dictArgs);
        }

        /// <summary>
        /// Pairs the arguments the same way, then reads the named output parameter as a WMI path
        /// string and binds a ManagementObject to it in the main scope. The raw result is disposed
        /// before returning, so only the bound object is handed back.
        /// </summary>
        public ManagementObject ExecuteWmiCallAndWaitForCompletionWithResultManagementPath(
            ManagementBaseObject instance, string methodName, string resultParameterName, params object[] arguments)
        {
            var dictArgs = new Dictionary<string, object>();
            for (int i = 0; i < arguments.Length; i += 2)
            {
                dictArgs[(string)arguments[i]] = arguments[i + 1];
            }
            using (var methodResult = ExecuteWmiCallAndWaitForCompletion(instance, methodName, dictArgs))
            {
                return new ManagementObject(this.ManagementScope, new ManagementPath(methodResult[resultParameterName].ToString()), null);
            }
        }

        /// <summary>
        /// The named output parameter must be a string array of paths. Each entry becomes a
        /// ManagementPath, in the order WMI returned them.
        /// </summary>
        public ManagementPath[] ExecuteWmiCallAndWaitForCompletionWithResultManagementPathArray(
    ManagementBaseObject instance, string methodName, string resultParameterName, params object[] arguments)
        {
            var dictArgs = new Dictionary<string, object>();
            for (int i = 0; i < arguments.Length; i += 2)
            {
                dictArgs[(string)arguments[i]] = arguments[i + 1];
            }
            using (var methodResult = ExecuteWmiCallAndWaitForCompletion(instance, methodName, dictArgs))
            {
                var managementPathStrings = (string[]) methodResult[resultParameterName];

                return managementPathStrings.Select(item => new ManagementPath(item)).ToArray();
            }
        }

        /// <summary>
        /// The instance must be a ManagementObject, or the cast throws. The input parameters for
        /// the method are filled and then disposed after the call, while the output parameters are
        /// returned undisposed, so the caller owns them. The job is awaited before returning, so a
        /// failed job throws instead of returning a result.
        /// </summary>
        public virtual ManagementBaseObject ExecuteWmiCallAndWaitForCompletion(
            ManagementBaseObject instance, string methodName, Dictionary<string, object> arguments)
        {
            var managementObject = (ManagementObject)instance;

            ManagementBaseObject methodResult;
            using (ManagementBaseObject inParams = managementObject.GetMethodParameters(methodName))
            {
                foreach (var argument in arguments)
                {
                    // Only the names in the dictionary are set. Other parameters stay as
                    // GetMethodParameters returned them.
                    inParams[argument.Key] = CoerceInputParameter(argument.Value);
                }

                methodResult = managementObject.InvokeMethod(methodName, inParams, null);
                WaitForJobToComplete(methodResult);
                DumpManagementObject(methodResult);
            }

            return methodResult;
        }

        /// <summary>
        /// Builds text listing each property as "Properties [type]name = value; " and each
        /// qualifier as "Qualifiers name = value; ".
        /// </summary>
        internal static void DumpManagementObject(ManagementBaseObject outParams)
        {
            var sb = new StringBuilder(1000);
            foreach (var data in outParams.Properties)
            {
                sb.AppendFormat("Properties [{0}]{1} = {2}; ", data.Type, data.Name, data.Value);
            }

            foreach (var qualifier in outParams.Qualifiers)
            {
                sb.AppendFormat("Qualifiers {0} = {1}; ", qualifier.Name, qualifier.Value);
            }
        }

        /// <summary>
        /// A ManagementPath becomes its full Path text, and a TimeSpan becomes a DMTF interval
        /// string, so 1 day 2 hours gives "00000001020000.000000:000". All other values pass
        /// through unchanged.
        /// </summary>
        private static object CoerceInputParameter(object value)
        {
            var valueAsManagementPath = value as ManagementPath;
            if (valueAsManagementPath != null)
            {
                value = valueAsManagementPath.Path;
            }

            if (value is TimeSpan)
            {
                var timeSpan = (TimeSpan)value;
                value = ManagementDateTimeConverter.ToDmtfTimeInterval(timeSpan);
            }
            return value;
        }

        /// <summary>
        /// Returns the first instance the enumerator yields for the class in the main scope. It
        /// throws ArgumentOutOfRangeException if the class has no instances. The collection is
        /// disposed on return, but the returned object is not.
        /// </summary>
        protected virtual ManagementObject CreateWmiObjectByName(string name)
        {
            using (var wmiInstances = CreateManagementClass(name).GetInstances())
            {
                foreach (ManagementBaseObject baseObject in wmiInstances)
                {
                    return (ManagementObject)baseObject;
                }
            }

            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// The class name is resolved against the main scope's namespace.
        /// </summary>
        public virtual ManagementClass CreateManagementClass(string className)
        {
            var wmiManagementPath = new ManagementPath(className);
            var managementClass = new ManagementClass(ManagementScope, wmiManagementPath, null);

            return managementClass;
        }

        /// <summary>
        /// Doubles backslashes before escaping quotes, so a'b\c becomes 'a\'b\\c'. In the reverse
        /// order, the backslash added for the quote would be doubled as well.
        /// </summary>
        public string ToWqlStringLiteral(string value)
        {
            return "'" + value.Replace(@"\", @"\\").Replace(@"'", @"\'") + "'";
        }

        /// <summary>
        /// A null or empty where selects every instance. Otherwise where is inserted verbatim, so
        /// callers must quote values themselves, for example with ToWqlStringLiteral.
        /// </summary>
        public virtual ManagementObjectCollection CreateWmiObjects(string className, string where)
        {
            string query;
            if (string.IsNullOrEmpty(where))
            {
                query = string.Format("SELECT * FROM {0}", className);
            }
            else
            {
                query = string.Format("SELECT * FROM {0} WHERE {1}", className, where);
            }
            var managementObjectSearcher = new ManagementObjectSearcher(
                ManagementScope, new ObjectQuery(query));
            ManagementObjectCollection results = managementObjectSearcher.Get();

            return results;
        }

        /// <summary>
        /// Requires exactly one match: zero matches or several both throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public virtual ManagementObject CreateWmiObject(string className, string where)
        {
            ManagementObjectCollection results = CreateWmiObjects(className, where);

            if (results.Count != 1)
            {
                throw new ArgumentOutOfRangeException();
            }

            var enumerator = results.GetEnumerator();
            enumerator.MoveNext();
            var managementObject = (ManagementObject)enumerator.Current;
            
            return managementObject;
        }
        
        /// <summary>
        /// Runs a complete query string in the main scope.
        /// </summary>
        private ManagementObjectCollection GetCollectionFromWmiQuery(string query)
        {
            var managementObjectSearcher = new ManagementObjectSearcher(
                ManagementScope, new ObjectQuery(query));
            ManagementObjectCollection results = managementObjectSearcher.Get();

            return results;
        }

        /// <summary>
        /// Takes the first row of the host query without checking the count and wraps it as a
        /// ComputerSystem.
        /// </summary>
        public ComputerSystem GetHypervisorHost()
        {
            var results = GetCollectionFromWmiQuery(WmiQuery.HypervisorHostQuery);
            var enumerator = results.GetEnumerator();
            enumerator.MoveNext();

            return new ComputerSystem((ManagementObject) enumerator.Current);
        }

        public ManagementObjectCollection QueryForVirtualMachines()
        {
            return GetCollectionFromWmiQuery(WmiQuery.VirtualMachineQuery);
        }

        /// <summary>
        /// The identity goes to WmiQuery.VirtualMachineQueryById to build the query text, with no
        /// escaping here.
        /// </summary>
        public ManagementObjectCollection QueryForVirtualMachineById(string identity)
        {
            var vmNameQuery = WmiQuery.VirtualMachineQueryById(identity);
            return GetCollectionFromWmiQuery(vmNameQuery);
        }

        /// <summary>
        /// Follows the SettingsDefineState association from the system, in the ManagedElement role,
        /// to its setting data, in the SettingData role. Exactly one match is required.
        /// </summary>
        private VirtualSystemSettingData CreateVirtualSystemSettingData(
            ManagementObject managementObject)
        {
            return new VirtualSystemSettingData(
                CreateRelatedWmiObject(managementObject,
                                       WmiClasses.VirtualSystemSettingData,
                                       WmiClasses.SettingsDefineState,
                                       @"SettingData",
                                       @"ManagedElement"));
        }

        public VirtualSystemSettingData CreateVirtualSystemSettingData(ComputerSystem computerSystem)
        {
            // Unwraps the typed system to the ManagementObject the association lookup needs.
            return CreateVirtualSystemSettingData((ManagementObject)computerSystem.LateBoundObject);
        }

        public ResourceAllocationSettingData[] CreateResourceAllocationSettingDataObjects(
            ComputerSystem computerSystem, WmiResourceType wmiResourceType, string wmiResourceSubType)
        {
            return
                CreateResourceDataObjects(
                    computerSystem,
                    wmiResourceType,
                    wmiResourceSubType,
                    WmiClasses.ResourceAllocationSettingData,
                    item => new ResourceAllocationSettingData(item));
        }

        /// <summary>
        /// Emulated and synthetic ports are both EthernetAdapter resources. They are told apart
        /// only by the subtype string and the WMI class queried.
        /// </summary>
        public EmulatedEthernetPortSettingData[] CreateEmulatedEthernetPortSettingDataObjects(
            ComputerSystem computerSystem)
        {
            return
                CreateResourceDataObjects(
                    computerSystem,
                    WmiResourceType.EthernetAdapter,
                    "Microsoft Emulated Ethernet Port",
                    WmiClasses.EmulatedEthernetPortSettingData,
                    item => new EmulatedEthernetPortSettingData(item));
        }

        public SyntheticEthernetPortSettingData[] CreateSyntheticEthernetPortSettingDataObjects(
            ComputerSystem computerSystem)
        {
            return
                CreateResourceDataObjects(
                    computerSystem,
                    WmiResourceType.EthernetAdapter,
                    "Microsoft Synthetic Ethernet Port",
                    WmiClasses.SyntheticEthernetPortSettingData,
                    item => new SyntheticEthernetPortSettingData(item));
        }

        /// <summary>
        /// Filters the class by instance IDs containing "Microsoft:" followed by the system's Name,
        /// and by numeric resource type and subtype. For Name X the first clause is InstanceID LIKE
        /// '%Microsoft:X%'. Each match is passed through factory in query order, and no matches
        /// yields an empty array.
        /// </summary>
        private TResourceData[] CreateResourceDataObjects<TResourceData>(
            ComputerSystem computerSystem, 
            WmiResourceType wmiResourceType, 
            string wmiResourceSubType,
            string wmiClass,
            Func<ManagementObject, TResourceData> factory)
        {
            string where =
                string.Format("InstanceID LIKE '%Microsoft:{0}%' AND ResourceType='{1}' AND ResourceSubType='{2}'",
                              computerSystem.Name, (int)wmiResourceType, wmiResourceSubType);

            ManagementObjectCollection results = CreateWmiObjects(
                wmiClass, where);

            var resourceData = new List<TResourceData>();
            foreach (ManagementObject item in results)
            {
                resourceData.Add(factory(item));
            }

            return resourceData.ToArray();
        }

        /// <summary>
        /// Returns the objects associated with the instance that belong to the class.
        /// </summary>
        public ManagementObjectCollection CreateRelatedWmiObjects(ManagementObject instance, string className)
        {
            ManagementObjectCollection results = instance.GetRelated(className);

            return results;
        }

        /// <summary>
        /// Returns the first related object of the class without checking how many there are.
        /// </summary>
        public ManagementObject CreateRelatedWmiObject(ManagementObject instance, string className)
        {
            ManagementObjectCollection results = CreateRelatedWmiObjects(instance, className);
            var enumerator = results.GetEnumerator();
            enumerator.MoveNext();
            var managementObject = (ManagementObject)enumerator.Current;

            return managementObject;
        }

        /// <summary>
        /// Narrows the association by relationship class and both role names, then requires exactly
        /// one result, throwing ArgumentOutOfRangeException otherwise.
        /// </summary>
        public ManagementObject CreateRelatedWmiObject(
            ManagementObject instance, string relatedClass, string relationshipClass, string relatedRole, string thisRole)
        {
            // see: http://msdn.microsoft.com/en-us/library/system.management.managementobject.getrelated(v=VS.85).aspx
            ManagementObjectCollection results = instance.GetRelated(relatedClass, relationshipClass, null, null, relatedRole, thisRole, false, null);
            
            if (results.Count != 1)
            {
                throw new ArgumentOutOfRangeException();
            }

            var enumerator = results.GetEnumerator();
            enumerator.MoveNext();
            var managementObject = (ManagementObject)enumerator.Current;

            return managementObject;
        }

        /// <summary>
        /// Returns the association instances themselves, not the objects at their other end.
        /// </summary>
        public ManagementObjectCollection CreateRelationshipWmiObjects(
            ManagementObject instance, string className)
        {
            ManagementObjectCollection results = instance.GetRelationships(className);

            return results;
        }

        /// <summary>
        /// Among pools matching the numeric type and subtype, picks the one whose OtherResourceType
        /// is NULL. Exactly one must match.
        /// </summary>
        public virtual ManagementObject CreateResourcePoolManagementObject(WmiResourceType wmiResourceType, string wmiResourceSubType)
        {
            string where = string.Format(
                @"ResourceType='{0}' AND ResourceSubType='{1}' AND OtherResourceType=NULL",
                (int)wmiResourceType, wmiResourceSubType);
            ManagementObject resourcePool = CreateWmiObject(
                WmiClasses.ResourcePool,
                where);

            return resourcePool;
        }

        /// <summary>
        /// Same lookup as above, but matches on subtype alone.
        /// </summary>
        public virtual ManagementObject CreateResourcePoolManagementObject(string wmiResourceSubType)
        {
            string where = string.Format(
                @"ResourceSubType='{0}' AND OtherResourceType=NULL",
                wmiResourceSubType);
            ManagementObject resourcePool = CreateWmiObject(
                WmiClasses.ResourcePool,
                where);

            return resourcePool;
        }

        /// <summary>
        /// The resource pool is disposed once its default settings have been found. The returned
        /// object is bound independently of it.
        /// </summary>
        public virtual ManagementObject CreateDefaultSettingsDefineCapabilities(
            WmiResourceType wmiResourceType, string wmiResourceSubType)
        {
            using (var resourcePool = CreateResourcePoolManagementObject(wmiResourceType, wmiResourceSubType))
            {
                return CreateDefaultSettingsDefineCapabilities(resourcePool);
            }
        }

        public virtual ManagementObject CreateDefaultSettingsDefineCapabilities(string wmiResourceSubType)
        {
            using (var resourcePool = CreateResourcePoolManagementObject(wmiResourceSubType))
            {
                return CreateDefaultSettingsDefineCapabilities(resourcePool);
            }
        }

        /// <summary>
        /// Walks from the pool to its first AllocationCapabilities, then through its
        /// SettingsDefineCapabilities associations. It returns a new object bound to the
        /// PartComponent path of the first association whose ValueRole is Default, and throws
        /// ArgumentOutOfRangeException if none is.
        /// </summary>
        public virtual ManagementObject CreateDefaultSettingsDefineCapabilities(ManagementObject resourcePool)
        {
            using (var allocationCapabilities = CreateRelatedWmiObject(resourcePool, WmiClasses.AllocationCapabilities))
            using (var settingsDefineCapabilitiesCollection = CreateRelationshipWmiObjects(
                allocationCapabilities, WmiClasses.SettingsDefineCapabilities))
            {
                foreach (var baseObject in settingsDefineCapabilitiesCollection)
                {
                    // ValueRole is read as text and parsed into WmiValueRole. Enum.Parse accepts
                    // either a member name or a number in text form.
                    var valueRole = (WmiValueRole)Enum.Parse(typeof(WmiValueRole), baseObject["ValueRole"].ToString());
                    if (valueRole == WmiValueRole.Default)
                    {
                        return
                            new ManagementObject(
                                ManagementScope,
                                new ManagementPath(baseObject["PartComponent"].ToString()),
                                null);
                    }
                }
            }

            throw new ArgumentOutOfRangeException();
        }


    }
}
