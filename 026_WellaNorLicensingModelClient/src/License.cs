using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Repository;

namespace WellaNor.Licensing.Model.Client
{
    /// <summary>
    /// This class represents a license for a single product.
    /// </summary>
    public class License : IDisposable
    {
        #region Group of static methods

        /// <summary>
        /// Occurs when license source detects license changed.
        /// </summary>
        public static event EventHandler OnLicenseChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="License"/> class that reads the license from a file.
        /// </summary>
        /// <param name="productName">Name of the product.</param>
        /// <param name="productVersion">The product version.</param>
        /// <param name="licenseFilePath">The license file path.</param>
        public License(string productName, string productVersion, string licenseFilePath)
        {
            this.licenseSource = new FileLicenseSource(productName, productVersion, licenseFilePath);
            this.licenseSource.OnLicenseChanged += new EventHandler(this.LicenseSource_OnLicenseChanged);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="License"/> class that reads the license from the database.
        /// </summary>
        /// <param name="productName">Name of the product.</param>
        /// <param name="productVersion">The product version.</param>
        public License(string productName, string productVersion)
        {
            this.licenseSource = new DatabaseLicenseSource(productName, productVersion);
            this.licenseSource.OnLicenseChanged += new EventHandler(this.LicenseSource_OnLicenseChanged);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="License"/> class that reads the license from a stream.
        /// </summary>
        /// <param name="productName">Name of the product.</param>
        /// <param name="productVersion">The product version.</param>
        /// <param name="licenseStream">The license stream.</param>
        public License(string productName, string productVersion, Stream licenseStream)
        {
            // No handler is attached for this source, so a license read from a stream never raises
            // OnLicenseChanged through this instance.
            this.licenseSource = new MemoryLicenseSource(productName, productVersion, licenseStream);
        }

        #endregion

        #region Properties

        #region Static Properties

        /// <summary>
        /// Gets the number of virtual sockets used by managed virtual hosts.
        /// </summary>
        /// <value>The number of virtual sockets used.</value>
        public static int UsedVirtualSocketsCount
        {
            get
            {
                ManagementModelEntities modelContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>();

                // The query above loads every host with its groups into memory before filtering,
                // and every read creates a new model context, so two reads can differ if hosts
                // change in between.
                int socketCount = 0;

                // Count hosts.
                List<Host> managedHosts = modelContext.Hosts.Expand(e => e.EnterpriseAdminGroups)
                                                      .ToList().Where(h => h.EnterpriseAdminGroups.Count() > 0)
                                                      .ToList();
                // Only hosts in at least one EnterpriseAdminGroup reach this loop, and among them
                // only virtual machines add sockets. Example: virtual hosts with 4, null and 0
                // processors give 4 + 1 + 1 = 6.
                foreach (Host host in managedHosts)
                {
                    if (host.MachineType == (int)MachineTypeT.Virtual)
                    {
                        if (host.HostProcessors != null && host.HostProcessors.Value > 0)
                        {
                            socketCount += host.HostProcessors.Value;
                        }
                        else
                        {
                            socketCount++; // Hosts don't need user to select a number of processors, so we need to at least count one.
                        }
                    }
                }

                return socketCount;
            }
        }

        /// <summary>
        /// Gets the number of system users.
        /// </summary>
        /// <value>The number of system users.</value>
        public static int UsedSystemUsersCount
        {
            get
            {
                // Each call loads all users through UsedSystemUsers and counts them in memory.
                return UsedSystemUsers.Count();
            }
        }

        /// <summary>
        /// Gets the number of physicA sockets used, which represents how many
        /// phisycal processors are in use by Provisioning. Physical processors are
        /// only used by agentless managed physical machines.
        /// </summary>
        /// <value>The number of Phisycal sockets used.</value>
        public static int UsedPhysicalSocketsCount
        {
            get
            {
                ManagementModelEntities modelContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>();

                int socketCount = 0;

                // IsManaged is compared with true, so a null value counts as unmanaged, and
                // machines without a linked VirtualMachine are skipped. ProcessorCount is added as
                // stored, with no minimum of one. Example: managed machines with 2 and 4
                // processors give 6.
                foreach (PhysicalMachine machine in modelContext.PhysicalMachines.Expand(m => m.VirtualMachine).Where(m => m.VirtualMachine != null && m.VirtualMachine.IsManaged == true))
                {
                    socketCount += machine.ProcessorCount;
                }

                return socketCount;
            }
        }

        /// <summary>
        /// Gets an IQueryable of User entites that are counted against license usage.
        /// </summary>
        /// <value>IQueryable of User entites that are counted against license usage.</value>
        public static IQueryable<User> UsedSystemUsers
        {
            get
            {
                ManagementModelEntities modelContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>();

                // Return users that are used for license counts.
                var users = modelContext.Users.Expand(u => u.VirtualMachines1)
                                              .ToList()
                                              .Where(u => u.VirtualMachines1.Count() > 0);

                // The Where runs in memory after ToList, so the returned IQueryable wraps an
                // already loaded sequence and any further operators also run in memory, not in the
                // database. Only users with at least one VirtualMachines1 entry are counted.
                return users.AsQueryable<User>();
            }
        }

        #endregion
        
        /// <summary>
        /// Gets a value indicating whether [enforce resource counts].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [enforce resource counts]; otherwise, <c>false</c>.
        /// </value>
        public bool EnforceResourceCounts
        {
            get { return this.enforceResourceCounts; }
        }

        /// <summary>
        /// Gets a value indicating whether the license component has been initialized with content
        /// or not.
        /// </summary>
        /// <value>true if a license has been initialized.</value>
        public bool Initialized
        {
            get
            {
                // Checked in this order: a source that has not loaded gives false, a loaded
                // license without an exception gives true, and a loaded but rejected license gives
                // true like an expired one. Any other failure reason, or an
                // InvalidLicenseException thrown while reading these members, gives false.
                try
                {
                    // When the license source is not loaded yet we haven't been initialized.
                    if (!this.licenseSource.Initialized)
                    {
                        return false;
                    }

                    // If no exception occurred then we are initialized...
                    if (this.LicenseInitializationException == null)
                    {
                        return true;
                    }

                    // ...but since license is loaded, a rejected license can be viewed as initialized like
                    // expired license.
                    if (this.LicenseInitializationException.FailureReason == LicenseFailureReason.LicenseRejected)
                    {
                        return true;
                    }
                }
                catch (InvalidLicenseException) 
                {
                    // License was rejected, because it is expired or the product is not licensed.
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the LicenseInitializationException, or null if no exception occurred when loading the license.
        /// </summary>
        /// <value>An invalid license exception, or null.</value>
        public InvalidLicenseException LicenseInitializationException
        {
            get { return this.licenseSource.LicenseInitializationException; }
        }

        /// <summary>
        /// Gets the license unit of the loaded license. The license needs to be initialized before this can be checked.
        /// </summary>
        /// <value>The license unit.</value>
        public LicenseUnits LicenseUnit
        {
            get
            {
                // Each unit flag is set independently, so a license can report several at once.
                // Counts of 0 or -1 (unlimited) set no flag, while an average flag is set whenever
                // its time span is present, even a zero span.
                LicenseUnits units = LicenseUnits.None;

                if (this.VirtualSocketLicenseCount > 0)
                {
                    units |= LicenseUnits.VirtualSockets;
                }

                if (this.UserLicenseCount > 0)
                {
                       units |= LicenseUnits.MachineUsers;
                }

                if (this.PhysicalSocketLicenseCount > 0)
                {
                    units |= LicenseUnits.PhysicalSockets;
                }

                if (this.CloudMachinesTimeSpan != null)
                {
                    units |= LicenseUnits.CloudMachinesAverage;
                }

                if (this.PhysicalMachinesTimeSpan != null)
                {
                    units |= LicenseUnits.PhysicalMachinesAverage;
                }

                if (this.VirtualDesktopsTimeSpan != null)
                {
                    units |= LicenseUnits.VirtualDesktopsAverage;
                }

                if (this.VirtualServersTimeSpan != null)
                {
                    units |= LicenseUnits.VirtualServersAverage;
                }

                if (this.WorkstationMachinesTimeSpan != null)
                {
                    units |= LicenseUnits.WorkstationMachinesAverage;
                }

                if (this.ServerMachinesTimeSpan != null)
                {
                    units |= LicenseUnits.ServerMachinesAverage;
                }

                return units;
            }
        }

        /// <summary>
        /// Gets the license type. The license needs to be initialized before this can be checked.
        /// </summary>
        /// <value>The license type.</value>
        public LicenseType LicenseType
        {
            get
            {
                // ProductType is compared with == against each type's string value, an ordinal,
                // case-sensitive match. Any other value, null included, maps to UnknownLicense.
                if (this.licenseSource.LicenseWrapper.ProductType == LicenseType.PerpetualLicense.GetStringValue())
                {
                    return LicenseType.PerpetualLicense;
                }
                else if (this.licenseSource.LicenseWrapper.ProductType == LicenseType.EvaluationLicense.GetStringValue())
                {
                    return LicenseType.EvaluationLicense;
                }
                else if (this.licenseSource.LicenseWrapper.ProductType == LicenseType.NfrLicense.GetStringValue())
                {
                    return LicenseType.NfrLicense;
                }
                else
                {
                    return LicenseType.UnknownLicense;
                }
            }
        }

        /// <summary>
        /// Gets the company owning the license. The license needs to be initialized before this can be called.
        /// </summary>
        /// <value>The name of the company owning the license.</value>
        public string CompanyName
        {
            get { return this.licenseSource.LicenseWrapper.CompanyName; }
        }

        /// <summary>
        /// Gets a value indicating whether the license has an expiration date. The license needs to be initialized
        /// before this can be called.
        /// </summary>
        /// <value><c>true</c> if this license has an expiration date; otherwise, <c>false</c>.</value>
        public bool HasExpirationDate
        {
            get { return this.licenseSource.LicenseWrapper.HasExpirationDate; }
        }

        /// <summary>
        /// Gets the expiration date. The license needs to be initialized before this can be called.
        /// </summary>
        /// <value>The expiration date; otherwise, null.</value>
        public DateTime? ExpirationDate
        {
            get { return this.licenseSource.LicenseWrapper.ExpirationDate; }
        }

        /// <summary>
        /// Gets a value indicating whether the current license is expired. The license needs to be initialized
        /// before this can be called.
        /// </summary>
        /// <value><c>true</c> if the license is expired; otherwise, <c>false</c>.</value>
        public bool LicenseExpired
        {
            get 
            {
                // An InvalidLicenseException with reason LicenseExpired is mapped to true; any
                // other reason is rethrown unchanged.
                try
                {
                    return this.licenseSource.LicenseWrapper.LicenseExpired;
                }
                catch (InvalidLicenseException ex)
                {
                    if (ex.FailureReason == LicenseFailureReason.LicenseExpired)
                    {
                        return true;
                    }

                    // Rethrow the exception.
                    throw;
                }
            }
        }

        /// <summary>
        /// Gets the name of the company.
        /// </summary>
        /// <value>The name of the company.</value>
        public string Company
        {
            get
            {
                return this.licenseSource.LicenseWrapper.Company;
            }
        }

        /// <summary>
        /// Gets the virtual socket license count. The maximum number of virtual sockets that Provisioning
        /// can create. If value is -1, we have unlimited allocation.
        /// </summary>
        /// <value>The virtual socket count.</value>
        public int VirtualSocketLicenseCount
        {
            get
            {
                return this.licenseSource.LicenseWrapper.VirtualSocketLicenseCount;
            }
        }

        /// <summary>
        /// Gets the license count for users. This is the number of non-system users allowed by the license. If value is -1, we have
        /// unlimited allocation.
        /// </summary>
        /// <value>
        /// Value representing the number of users in the license.
        /// The lower three bytes represent the number of users.
        /// The highest byte of the license is reserved for future use.
        /// </value>
        public int UserLicenseCount
        {
            get
            {
                return this.licenseSource.LicenseWrapper.UserLicenseCount;
            }
        }

        /// <summary>
        /// Gets the physical socket license count. The maximum number of physical sockets that Provisioning
        /// can use for agentless managed physical machines. use if value is -1, we have unlimited allocation.
        /// </summary>
        /// <value>The phisycal socket count.</value>
        public int PhysicalSocketLicenseCount
        {
            get
            {
                return this.licenseSource.LicenseWrapper.PhysicalSocketLicenseCount;
            }
        }

        /// <summary>
        /// The number of virtual desktops we're licensed to use.
        /// </summary>
        public int AverageVirtualDesktopsPerTimeSpan
        {
            get
            {
                return this.licenseSource.LicenseWrapper.AverageVirtualDesktopsPerTimeSpan;
            }
        }

        /// <summary>
        /// The number of virtual servers we're licensed to use.
        /// </summary>
        public int AverageVirtualServersPerTimeSpan
        {
            get
            {
                return this.licenseSource.LicenseWrapper.AverageVirtualServersPerTimeSpan;
            }
        }

        /// <summary>
        /// Gets the maximum average cloud machines per time span.
        /// </summary>
        /// <value>The cloud machines per time span.</value>
        public int AverageCloudMachinesPerTimeSpan
        {
            get
            {
                return this.licenseSource.LicenseWrapper.AverageCloudMachinesPerTimeSpan;
            }
        }

        /// <summary>
        /// Gets the maximum average physical machines per time span.
        /// </summary>
        /// <value>The physical machines per time span.</value>
        public int AveragePhysicalMachinesPerTimeSpan
        {
            get
            {
                return this.licenseSource.LicenseWrapper.AveragePhysicalMachinesPerTimeSpan;
            }
        }

        /// <summary>
        /// Gets the maximum average server machines per time span.
        /// </summary>
        /// <value>The server machines per time span.</value>
        public int AverageServerMachinesPerTimeSpan
        {
            get
            {
                return this.licenseSource.LicenseWrapper.AverageServerMachinesPerTimeSpan;
            }
        }

        /// <summary>
        /// Gets the maximum average workstation machines per time span.
        /// </summary>
        /// <value>The workstation machines per time span.</value>
        public int AverageWorkstationMachinesPerTimeSpan
        {
            get
            {
                return this.licenseSource.LicenseWrapper.AverageWorkstationMachinesPerTimeSpan;
            }
        }

        /// <summary>
        /// The period of time in which to count the average number of virtual desktops.
        /// </summary>
        public TimeSpan? VirtualDesktopsTimeSpan
        {
            get
            {
                return this.licenseSource.LicenseWrapper.VirtualDesktopsTimeSpan;
            }
        }

        /// <summary>
        /// The period of time in which to count the average number of virtual servers.
        /// </summary>
        public TimeSpan? VirtualServersTimeSpan
        {
            get
            {
                return this.licenseSource.LicenseWrapper.VirtualServersTimeSpan;
            }
        }

        /// <summary>
        /// Gets the time span to count cloud machines in.
        /// </summary>
        /// <value>The cloud machines time span.</value>
        public TimeSpan? CloudMachinesTimeSpan
        {
            get
            {
                return this.licenseSource.LicenseWrapper.CloudMachinesTimeSpan;
            }
        }

        /// <summary>
        /// Gets the time span to count physical machines in. 
        /// </summary>
        /// <value>The physical machines time span.</value>
        public TimeSpan? PhysicalMachinesTimeSpan
        {
            get
            {
                return this.licenseSource.LicenseWrapper.PhysicalMachinesTimeSpan;
            }
        }

        /// <summary>
        /// Gets the time span to count server machines in.
        /// </summary>
        /// <value>The server machines time span.</value>
        public TimeSpan? ServerMachinesTimeSpan
        {
            get
            {
                return this.licenseSource.LicenseWrapper.ServerMachinesTimeSpan;
            }
        }

        /// <summary>
        /// Gets the time span to count workstation machines in.
        /// </summary>
        /// <value>The workstation machines time span.</value>
        public TimeSpan? WorkstationMachinesTimeSpan
        {
            get
            {
                return this.licenseSource.LicenseWrapper.WorkstationMachinesTimeSpan;
            }
        }

        /// <summary>
        /// Gets the used virtual machines count.
        /// </summary>
        public int UsedVirtualDesktopsAverageCount
        {
            get
            {
                // A missing or zero span gives 0 without querying. Spans shorter than one day also
                // give 0, because GetAverageMachinesCount returns 0 when span.Days is 0.
                if (this.VirtualDesktopsTimeSpan == null || this.VirtualDesktopsTimeSpan.Value.Ticks == 0)
                {
                    return 0;
                }

                return GetAverageMachinesCount(this.VirtualDesktopsTimeSpan.Value, MachineTypeT.Virtual, BlueprintTypeT.GeneralWorkstation);
            }
        }

        /// <summary>
        /// Gets the used virtual servers count.
        /// </summary>
        public int UsedVirtualServersAverageCount
        {
            get
            {
                if (this.VirtualServersTimeSpan == null || this.VirtualServersTimeSpan.Value.Ticks == 0)
                {
                    return 0;
                }

                return GetAverageMachinesCount(this.VirtualServersTimeSpan.Value, MachineTypeT.Virtual, BlueprintTypeT.GeneralServer);
            }
        }

        /// <summary>
        /// Gets the used physical machines count.
        /// </summary>
        public int UsedPhysicalMachinesAverageCount
        {
            get
            {
                if (this.PhysicalMachinesTimeSpan == null || this.PhysicalMachinesTimeSpan.Value.Ticks == 0)
                {
                    return 0;
                }

                return GetAverageMachinesCount(this.PhysicalMachinesTimeSpan.Value, MachineTypeT.Physical, null);
            }
        }

        /// <summary>
        /// Gets the used cloud machines count.
        /// </summary>
        /// <value>
        /// The number of cloud machines used.
        /// </value>
        public int UsedCloudMachinesAverageCount
        {
            get
            {
                if (this.CloudMachinesTimeSpan == null || this.CloudMachinesTimeSpan.Value.Ticks == 0)
                {
                    return 0;
                }

                return GetAverageMachinesCount(CloudMachinesTimeSpan.Value, MachineTypeT.Cloud, null);
            }
        }

        /// <summary>
        /// Gets the used server machines count.
        /// </summary>
        /// <value>
        /// The number of server machines used.
        /// </value>
        public int UsedServerMachinesAverageCount
        {
            get
            {
                if (this.ServerMachinesTimeSpan == null || this.ServerMachinesTimeSpan.Value.Ticks == 0)
                {
                    return 0;
                }

                return GetAverageMachinesCount(this.ServerMachinesTimeSpan.Value, null, BlueprintTypeT.Container, BlueprintTypeT.GeneralServer);
            }
        }

        /// <summary>
        /// Gets the used workstation machines count.
        /// </summary>
        /// <value>
        /// The number of workstation machines used.
        /// </value>
        public int UsedWorkstationMachinesAverageCount
        {
            get
            {
                if (this.WorkstationMachinesTimeSpan == null || this.WorkstationMachinesTimeSpan.Value.Ticks == 0)
                {
                    return 0;
                }

                return GetAverageMachinesCount(this.WorkstationMachinesTimeSpan.Value, null, BlueprintTypeT.GeneralWorkstation);
            }
        }

        #endregion

        #region Methods and Counts
        /// <summary>
        /// Builds one entry per day between the start and end date. The entries of a day are grouped
        /// by batch, and the machine count of the day is the rounded average of the batch totals.
        /// Days without entries get a count of zero.
        /// </summary>
        /// <param name="usageList">The logged machine usage entries.</param>
        /// <param name="startDate">The first day to average.</param>
        /// <param name="endDate">The last day to average.</param>
        /// <returns>The averaged entries, one per day.</returns>
        public static List<MachineUsageHistory> AverageMachineUsageHistoryEntries(List<MachineUsageHistory> usageList, DateTime startDate, DateTime endDate)
        {
            // A null list gives an empty result, whereas an empty list gives one zero entry per
            // day.
            List<MachineUsageHistory> averagedList = new List<MachineUsageHistory>();

            if (usageList == null)
            {
                return averagedList;
            }

            // Both bounds are truncated to midnight and the end day is included, so equal start
            // and end days still give one entry. Example: a start 2.5 days before the end covers 3
            // or 4 calendar days.
            for (DateTime dt = startDate.Date; dt <= endDate.Date; dt = dt.AddDays(1))
            {
                List<List<MachineUsageHistory>> subList = new List<List<MachineUsageHistory>>();

                bool found;
                foreach (MachineUsageHistory ent in usageList)
                {
                    // Only entries whose DayTaken equals the midnight value of the day are taken;
                    // the result carries the day in DateTaken.
                    if (ent.DayTaken == dt)
                    {
                        found = false;
                        // A batch group is identified by the BatchId of its first entry, and the
                        // linear scan keeps entries in input order.
                        foreach (List<MachineUsageHistory> list in subList)
                        {
                            if (list[0].BatchId == ent.BatchId)
                            {
                                list.Add(ent);
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            List<MachineUsageHistory> newList = new List<MachineUsageHistory>();
                            newList.Add(ent);
                            subList.Add(newList);
                        }
                    }
                }

                // The totals of all batches of the day are summed and then divided by the number
                // of batches. Example: batch A holds 3 and 4 and batch B holds 6, so (7 + 6) / 2 =
                // 6.5, which becomes 7.
                double subCount = 0;
                foreach (List<MachineUsageHistory> list in subList)
                {
                    double total = 0;
                    foreach (MachineUsageHistory ent in list)
                    {
                        total += ent.TotalMachineCount;
                    }

                    subCount += total;
                }

                int averageCount = 0;
                if (subList.Count > 0)
                {
                    // Midpoints round away from zero here, unlike the final average in
                    // GetAverageMachinesCount, which rounds them to even.
                    averageCount = Convert.ToInt32(Math.Round(subCount / Convert.ToDouble(subList.Count), MidpointRounding.AwayFromZero));
                }

                // Only DateTaken and TotalMachineCount are set; the other members keep their
                // defaults.
                MachineUsageHistory newAverageEntry = new MachineUsageHistory();
                newAverageEntry.DateTaken = dt;
                if (subList.Count == 0)
                {
                    newAverageEntry.TotalMachineCount = 0;
                }
                else
                {
                    newAverageEntry.TotalMachineCount = averageCount;
                }

                averagedList.Add(newAverageEntry);
            }

            return averagedList;
        }

        #region Intialize License

        /// <summary>
        /// Initializes the license.
        /// </summary>
        public void Initialize()
        {
            this.licenseSource.LoadLicense();
        }

        /// <summary>
        /// Reloads the license.
        /// </summary>
        public void ReloadLicense()
        {
            // Performs the same load as Initialize.
            this.licenseSource.LoadLicense();
        }

        #endregion

        /// <summary>
        /// Checks the license usage per operation. Throws an exception if license limit has been reached
        /// and the operation is not allowed.
        /// </summary>
        /// <param name="operation">The operation that should be checked against current license.</param>
        /// <param name="args">Additional parameter which varies per operation.</param>
        [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public void CheckLicensePerOperation(LicenseOperation operation, params object[] args)
        {
            // Validation runs first and for every operation, including those the switch does not
            // handle.
            this.licenseSource.Validate();
            switch (operation)
            {
                case LicenseOperation.CreateVirtualHost:
                    {
                        // One extra socket is requested for the new host, whatever its processor
                        // count.
                        this.CheckVirtualSocketLicense(1);
                        break;
                    }
                case LicenseOperation.AddVirtualHost:
                    // args[0] must be the EnterpriseAdminGroup and args[1] a List<Host>; missing
                    // or mistyped arguments throw IndexOutOfRangeException or
                    // InvalidCastException.
                    this.CheckVirtualSocketLicensePerGroup((EnterpriseAdminGroup)args[0], (List<Host>)args[1]);
                    break;
                case LicenseOperation.ValidateVirtualHosts:
                    // Zero requested sockets checks that current usage alone fits the limit.
                    this.CheckVirtualSocketLicense(0);
                    break;
                case LicenseOperation.CreateVirtualMachine:
                    // args[0] is the user name; a null or empty name throws ArgumentException.
                    this.CheckUserLicense((string)args[0]);
                    break;
                case LicenseOperation.CreateVirtualDesktop:
                    {
                        this.CheckVirtualDesktopsAverage();
                        break;
                    }
                case LicenseOperation.CreateVirtualServer:
                    {
                        this.CheckVirtualServersAverage();
                        break;
                    }
                case LicenseOperation.CreatePhysicalMachine:
                    {
                        // The average is checked first, then args[0] is unboxed as an int socket
                        // count; a boxed value of another type throws InvalidCastException.
                        this.CheckPhysicalMachinesAverage();
                        this.CheckPhysicalSocketLicense((int)args[0]);
                        break;
                    }
                case LicenseOperation.CreateCloudMachine:
                    {
                        this.CheckCloudMachinesAverage();
                        break;
                    }
                case LicenseOperation.ExternalProvisioningWorkflow:
                case LicenseOperation.CitrixProvisioningWorkflow:
                    {
                        // Only apply special logic for citrix provisioning when that type is used.
                        string type = (string)args[0];
                        // The type is compared case-insensitively in the current culture; any
                        // other value, null or empty passes unchecked even for
                        // CitrixProvisioningWorkflow, and the exception always names
                        // CitrixProvisioningWorkflow.
                        if (!String.IsNullOrEmpty(type) && type.Equals("citrixprovisioning", StringComparison.CurrentCultureIgnoreCase))
                        {
                            this.CheckProductIsNotVirtualServer(LicenseOperation.CitrixProvisioningWorkflow);
                        }

                        break;
                    }
                case LicenseOperation.FlexCloneWorkflow:
                case LicenseOperation.XenDesktopWorkflow:
                    this.CheckProductIsNotVirtualServer(operation);
                    break;
                // Other operations get validation only.
                default:
                    break;
            }
        }

        /// <summary>
        /// Tells whether the given feature is licensed. Note that if the license is expired always
        /// returns false.
        /// </summary>
        /// <param name="feature">The feature.</param>
        /// <returns>True if the given feature is licensed.</returns>
        public bool FeatureLicensed(LicenseFeatures feature)
        {
            // The && short-circuits: expiry is evaluated first, so GetFeature is not called for an
            // expired license. A failure other than expiry raised inside LicenseExpired propagates
            // instead of giving false.
            return (!this.LicenseExpired) && (this.licenseSource.GetFeature(feature) != null);
        }

        /// <summary>
        /// Checks that a given feature is licensed. If not (or expired) an InvalidLicenseException exception will be thrown.
        /// </summary>
        /// <param name="feature">The feature.</param>
        public void CheckFeatureLicensed(LicenseFeatures feature)
        {
            // Only the feature lookup is checked here; LicenseExpired is not consulted.
            if (this.licenseSource.GetFeature(feature) == null)
            {
                throw new InvalidLicenseException(LicenseFailureReason.FeatureNotLicensed, new string[] { feature.GetStringValue(), this.licenseSource.ProductName });
            }
        }

        /// <summary>
        /// Verifies the license coverage of existing resources.
        /// </summary>
        public void VerifyLicenseCoverageOfExistingResources()
        {
            // Verify that no restrictions are violated.
            VerifyLicenseCoverageOfResource(this.VirtualSocketLicenseCount, UsedVirtualSocketsCount, LicenseFailureReason.ExceededVirtualSockets);
            // Each verification throws on its first exceeded limit, so a failure in the virtual
            // socket check above skips these two. None of them consults enforceResourceCounts.
            VerifyLicenseCoverageOfResource(this.UserLicenseCount, UsedSystemUsersCount, LicenseFailureReason.ExceededUsers);
            VerifyLicenseCoverageOfResource(this.PhysicalSocketLicenseCount, UsedPhysicalSocketsCount, LicenseFailureReason.ExceededPhysicalSockets);
        }

        /// <summary>
        /// Sets whether to throw an exception, or behave as an unlicensed program when license expires.
        /// False means program considered unlicensed. True means an exception is thrown.
        /// </summary>
        public void SetThrowExceptionOnExpiredLicense(bool value)
        {
            this.licenseSource.ThrowExceptionOnExpiredLicense = value;
        }

        /// <summary>
        /// Verifies that the license limit for a given resource is being followed by comparing
        /// allowed and current value. If exceed the limit and exception is thrown.
        /// </summary>
        /// <param name="allowedValue">Value that is allowed.</param>
        /// <param name="currentValue">Value currently used for the resource.</param>
        /// <param name="reason">Reason for failure if outside range.</param>
        private static void VerifyLicenseCoverageOfResource(int allowedValue, int currentValue, LicenseFailureReason reason)
        {
            // Unlimited or within limit resource constraints.
            if (allowedValue < 0 || allowedValue >= currentValue)
            {
                // A negative allowed value means unlimited, and equality passes. Example: with 10
                // allowed, 10 used passes and 11 used throws, with both numbers formatted in the
                // current culture.
                return;
            }

            // Resource usage is violated.
            throw new InvalidLicenseException(reason, allowedValue.ToString(CultureInfo.CurrentCulture), currentValue.ToString(CultureInfo.CurrentCulture));
        }

        private static int GetAverageMachinesCount(TimeSpan span, MachineTypeT? machineType, BlueprintTypeT? bluePrintType)
        {
            return GetAverageMachinesCount(span, machineType, bluePrintType, null);
        }

        /// <summary>
        /// Gets the average machines count.
        /// </summary>
        /// <param name="span">The span.</param>
        /// <param name="machineType">Machine type variable of either (MachineTypeT.Virtual, MachineTypeT.Physical or MachineTypeT.Cloud. Can pass null for this variable since not all license types count machines)</param>
        /// <param name="bluePrintType">Blue print type variable of either (BlueprintTypeT.GeneralWorkstation or BlueprintTypeT.GeneralServer). Can pass null for this variable since not all license types count machines)</param>
        /// <param name="additionalBluePrintType">Blue print type variable that is persistent in used for Server machine usage only. This is to catch the machines that are
        /// either BlueprintTypeT.Container or BlueprintTypeT.GeneralServer.</param>
        /// <returns>The average count.</returns>
        private static int GetAverageMachinesCount(TimeSpan span, MachineTypeT? machineType, BlueprintTypeT? bluePrintType, BlueprintTypeT? additionalBluePrintType)
        {
            // Any span under one whole day gives 0. The fraction beyond whole days is dropped from
            // span.Days but still widens the query window below.
            if (span.Days == 0)
            {
                return 0;
            }

            ManagementModelEntities modelContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>();

            DateTime startDate = DateTime.UtcNow - span;
            DateTime endDate = DateTime.UtcNow;

            int totalCount = 0;

            // The lower bound is exclusive and the upper inclusive. The query is deferred, so the
            // filters added below run together at ToList.
            var logged = from m in modelContext.MachineUsageHistories
                         where m.DateTaken > startDate && m.DateTaken <= endDate
                         select m;

            if (machineType != null)
            {
                // Stored type codes are bytes, so the enum values are cast to byte for the
                // comparison.
                logged = logged.Where(h => h.MachineType == (byte)machineType);
            }

            if (bluePrintType != null)
            {
                if (additionalBluePrintType != null)
                {
                    // The second blueprint type lets a single count accept either type; only the
                    // server count passes one.
                    logged = logged.Where(h => h.BlueprintType == (byte)bluePrintType || h.BlueprintType == (byte)additionalBluePrintType);
                }
                else
                {
                    logged = logged.Where(h => h.BlueprintType == (byte)bluePrintType);
                }
            }

            List<MachineUsageHistory> averagedList = AverageMachineUsageHistoryEntries(logged.ToList(), startDate, endDate);

            // Drops the oldest days so exactly span.Days entries remain, ending with today. The
            // removed count is never negative, because truncating both ends to whole days leaves
            // the range at least span.Days + 1 days long. Example: a 7-day span that starts
            // mid-day covers 8 calendar days, so the first is removed and the last 7, today
            // included, are averaged.
            averagedList.RemoveRange(0, (averagedList.Count- span.Days));
            
            foreach(MachineUsageHistory ent in averagedList)
            {
                totalCount = totalCount + ent.TotalMachineCount;
            }

            if (averagedList.Count() > 0)
            {
                // Convert.ToInt32 of a double rounds a midpoint to the even neighbour. Example: 15
                // machines over 7 days is 2.14, giving 2, and 5 over 2 days is 2.5, also giving 2.
                return Convert.ToInt32(Convert.ToDouble(totalCount) / Convert.ToDouble(averagedList.Count()));
            }

            return 0;
        }

        /// <summary>
        /// Checks the product is not virtual server.
        /// </summary>
        /// <param name="operation">The operation.</param>
        private void CheckProductIsNotVirtualServer(LicenseOperation operation)
        {
            // This only concerns perpetual licenses.
            if (this.LicenseType != LicenseType.PerpetualLicense)
            {
                // Non-perpetual licenses pass. Otherwise the operation is rejected only when
                // UserLicenseCount is 0 or less and VirtualSocketLicenseCount is above 0. Example:
                // a perpetual license with 0 users and 16 virtual sockets rejects it, while one
                // with -1 sockets passes.
                return;
            }

            // If we are not a virtual server type, return.
            if (this.UserLicenseCount > 0)
            {
                return;
            }

            // If we have no virtual machine limits, return.
            if (this.VirtualSocketLicenseCount <= 0)
            {
                return;
            }

            // We are a virtual server type and having virtual machines is not allowed, throw exception.
            throw new InvalidLicenseException(LicenseFailureReason.FeatureNotLicensed, new string[] { operation.GetStringValue(), this.licenseSource.ProductName });
        }


        /// <summary>
        /// Checks leftover virutal sockets usage of license.
        /// </summary>
        /// <param name="requestedVirtualSockets">The requested virtual sockets.</param>
        private void CheckVirtualSocketLicense(int requestedVirtualSockets)
        {
            // The flag is checked first, so no database query runs when counts are not enforced.
            if (this.enforceResourceCounts == false)
            {
                return;
            }

            // Unlimited.
            if (this.VirtualSocketLicenseCount < 0)
            {
                return;
            }

            // Example: with a limit of 10, 9 in use and 1 requested give 10 and pass; with 10 in
            // use the total 11 throws.
            int newSocketCount = UsedVirtualSocketsCount + requestedVirtualSockets;

            // Virtual machine and host count are below virtual socket limit.
            if (newSocketCount <= this.VirtualSocketLicenseCount)
            {
                return;
            }

            // We have limit support and count is in excess.
            throw new InvalidLicenseException(LicenseFailureReason.ExceededVirtualSockets, this.VirtualSocketLicenseCount.ToString(CultureInfo.CurrentCulture), newSocketCount.ToString(CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// Checks the user license.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        private void CheckUserLicense(string userName)
        {
            // Checked before the enforcement flag, so an empty name throws even when counts are
            // not enforced.
            if (string.IsNullOrEmpty(userName))
            {
                throw new ArgumentException("Username can not be null or emtpy.");
            }

            if (this.enforceResourceCounts == false)
            {
                return;
            }

            // Unlimited and system users is exempt from count.
            if (this.UserLicenseCount < 0)
            {
                return;
            }  

            // Example: with a limit of 5 and 5 counted users, a listed name passes, while a new
            // name makes 6 and throws.
            int newUserCount = 0;
            // A name already among the counted users returns at once, matched case-insensitively
            // in the current culture, so an existing user never trips the limit. Otherwise the
            // loop leaves newUserCount equal to the number of counted users.
            foreach (User user in UsedSystemUsers)
            {
                if (userName.Equals(user.UserName, StringComparison.CurrentCultureIgnoreCase))
                {
                    return;
                }

                ++newUserCount;
            }

            // Count the new user.
            ++newUserCount;

            // If user count passes the number of users specified then deny creation.
            if (newUserCount <= this.UserLicenseCount)
            {
                return;
            }

            // Login not allowed for user.
            throw new InvalidLicenseException(LicenseFailureReason.ExceededUsers, this.UserLicenseCount.ToString(CultureInfo.CurrentCulture), newUserCount.ToString(CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// Checks virtual socket licenses per group.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="groupHosts">The group hosts.</param>
        private void CheckVirtualSocketLicensePerGroup(EnterpriseAdminGroup group, List<Host> groupHosts)
        {
            if (this.enforceResourceCounts == false)
            {
                return;
            }

            // Unlimited.
            if (this.VirtualSocketLicenseCount < 0)
            {
                return;
            }

            // An empty list returns before the database is read.
            if (groupHosts.Count == 0)
            {
                return;
            }

            // Keyed by HostID so a host that appears in several groups is counted once.
            Dictionary<Guid, Host> hostsToCheck = new Dictionary<Guid, Host>();

            // Initialize my own hosts.
            foreach (Host groupHost in groupHosts)
            {
                // Cloud machines in the group's own list are skipped, but hosts taken from other
                // groups below are added whatever their machine type.
                if (groupHost.MachineType != (int)MachineTypeT.Cloud)
                {
                    hostsToCheck[groupHost.HostID] = groupHost;
                }
            }

            ManagementModelEntities modelContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>();

            // Add hosts from other groups.
            foreach (EnterpriseAdminGroup otherGroup in modelContext.EnterpriseAdminGroups.Expand(e => e.Hosts))
            {
                // Our own hosts have been added.
                if (otherGroup.EnterpriseAdminID == group.EnterpriseAdminID)
                {
                    // The group's stored hosts are skipped, so the passed list stands in for the
                    // group's current membership.
                    continue;
                }

                // Other group, include hosts.
                foreach (Host otherGroupHost in otherGroup.Hosts)
                {
                    // Assignment through the indexer means that when another group also holds a
                    // host from the passed list, its stored copy replaces the passed one.
                    hostsToCheck[otherGroupHost.HostID] = otherGroupHost;
                }
            }

            // Check the number of sockets used.
            int socketCount = 0;
            foreach (KeyValuePair<Guid, Host> pair in hostsToCheck)
            {
                // A null or non-positive processor count still counts as one socket. Example:
                // hosts with 2, null and 4 processors count 7, and a total equal to the limit
                // passes.
                if (pair.Value.HostProcessors != null && pair.Value.HostProcessors.Value > 0)
                {
                    socketCount += pair.Value.HostProcessors.Value;
                }
                else
                {
                    socketCount++; // Hosts don't need user to select a number of processors, so we need to at least count one.
                }
            }

            // If we violate the virtual socket limit.
            if (socketCount > this.VirtualSocketLicenseCount)
            {
                throw new InvalidLicenseException(LicenseFailureReason.ExceededVirtualSockets, VirtualSocketLicenseCount.ToString(CultureInfo.CurrentCulture), socketCount.ToString(CultureInfo.CurrentCulture));
            }
        }

        private void CheckPhysicalSocketLicense(int requestedPhysicalSockets)
        {
            if (this.enforceResourceCounts == false)
            {
                return;
            }

            // Unlimited.
            if (this.PhysicalSocketLicenseCount < 0)
            {
                return;
            }

            // Example: with a limit of 8 and 6 in use, 2 requested give 8 and pass, while 3 give 9
            // and throw.
            int newSocketCount = UsedPhysicalSocketsCount + requestedPhysicalSockets;

            // Physical machines don't violate physical socket limit.
            if (newSocketCount <= this.PhysicalSocketLicenseCount)
            {
                return;
            }

            // We have limit support and count is in excess.
            throw new InvalidLicenseException(LicenseFailureReason.ExceededPhysicalSockets, PhysicalSocketLicenseCount.ToString(CultureInfo.CurrentCulture), newSocketCount.ToString(CultureInfo.CurrentCulture));
        }

        private void CheckVirtualDesktopsAverage()
        {
            // The used count is an argument, so it is evaluated, and the database queried, before
            // CheckMachinesAverage can return early for unenforced counts.
            this.CheckMachinesAverage(LicenseFailureReason.ExceededAverageVirtualDesktops, this.VirtualDesktopsTimeSpan, this.AverageVirtualDesktopsPerTimeSpan, this.UsedVirtualDesktopsAverageCount);
        }

        private void CheckVirtualServersAverage()
        {
            this.CheckMachinesAverage(LicenseFailureReason.ExceededAverageVirtualServers, this.VirtualServersTimeSpan, this.AverageVirtualServersPerTimeSpan, this.UsedVirtualServersAverageCount);
        }

        private void CheckPhysicalMachinesAverage()
        {
            this.CheckMachinesAverage(LicenseFailureReason.ExceededAveragePhysicalMachines, this.PhysicalMachinesTimeSpan, this.AveragePhysicalMachinesPerTimeSpan, this.UsedPhysicalMachinesAverageCount);
        }

        private void CheckCloudMachinesAverage()
        {
            this.CheckMachinesAverage(LicenseFailureReason.ExceededAverageCloudMachines, this.CloudMachinesTimeSpan, this.AverageCloudMachinesPerTimeSpan, this.UsedCloudMachinesAverageCount);
        }

        private void CheckMachinesAverage(LicenseFailureReason failureReason, TimeSpan? span, int licensedCount, int usedCount)
        {
            if (this.enforceResourceCounts == false)
            {
                return;
            }

            // Without a span this average is not a licensed unit, so no limit applies.
            if (span == null)
            {
                return;
            }

            // Passes only while the licensed count is strictly above the current average, so an
            // average equal to the limit already blocks a new machine. Example: with 20 licensed,
            // an average of 19 passes and 20 throws.
            if (licensedCount > usedCount)
            {
                return;
            }

            // We have limit support and count is in excess.
            throw new InvalidLicenseException(failureReason, licensedCount.ToString(CultureInfo.CurrentCulture), span.Value.Days.ToString(CultureInfo.CurrentCulture), usedCount.ToString(CultureInfo.CurrentCulture));
        }

        #endregion

        #region Event handler

        void LicenseSource_OnLicenseChanged(object sender, EventArgs e)
        {
            // The event is static, so subscribers of every License are notified, with this License
            // as sender rather than the source.
            if (OnLicenseChanged != null)
            {
                OnLicenseChanged(this, e);
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the
        /// <see cref="License"/> is reclaimed by garbage collection.
        /// </summary>
        ~License()
        {
            // The finalizer passes false so the managed licenseSource is not touched during
            // finalization.
            this.Dispose(false);
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">Invoked by the client and not by the destructor.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The source is set to null so a second Dispose does nothing; members that read
            // licenseSource afterwards throw NullReferenceException.
            if (disposing && this.licenseSource != null)
            {
                this.licenseSource.Dispose();
                this.licenseSource = null;
            }
        }

        #endregion

        #region Fields

        private LicenseSource licenseSource;
        /// <summary>
        /// When false, the socket, user and average checks return early; validation, feature checks
        /// and the virtual-server check do not consult it.
        /// </summary>
        private bool enforceResourceCounts = false;

        #endregion
    }
}
