namespace WellaNor.Web.Common.Services
{
    using WellaNor.AmazonWSModel;
    using WellaNor.Common.Utils;
    using WellaNor.ManagementModel;
    using WellaNor.ManagementModel.Common.Shim;
    using WellaNor.ManagementModel.Shim;
    using WellaNor.EvteToModel;
    using WellaNor.EvteToModel.Common;
    using WellaNor.Web.Common.Models;
    using WellaNor.Web.Common.Repositories;
    using WellaNor.Web.Common.Resources;
    using WellaNor.Web.Common.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data.Services.Client;
    using System.Globalization;
    using System.Linq;
    using System.ServiceModel;
    using System.Text;
    using System.Web;
    using StorageVolume = WellaNor.EvteToModel.Common.StorageVolume;
    using Request = WellaNor.ManagementModel.Request;

    /// <summary>
    /// Provides common methods for the Machine Service class.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "This is a service class in the WebAppFramework, which has an intentionally high amount of coupling.")]
    public class MachineService : IMachineService
    {
        /// <summary>
        /// Service name for apply snapshot operations.
        /// </summary>
        private const string ApplySnapshotOperationName = "ApplySnapshot";

        /// <summary>
        /// Service name for delete snapshot operations.
        /// </summary>
        private const string DeleteSnapshotOperationName = "DeleteSnapshot";

        /// <summary>
        /// Service name for create snapshot operations.
        /// </summary>
        private const string CreateSnapshotOperationName = "CreateSnapshot";

        /// <summary>
        /// The service name for requesting KVM console ticket for a machine.
        /// </summary>
        private const string RequestConsoleTicketOperationName = "KvmRequestTicket";

        /// <summary>
        /// Workflow operation argument name for virtual machine ID.
        /// </summary>
        private const string WorkflowOperationArgumentVirtualMachineID = "VirtualMachineId";

        /// <summary>
        /// Workflow operation argument name for the snapshot ID in EvteTo.
        /// </summary>
        private const string WorkflowOperationArgumentEvteToSnapshotID = "evteToSnapshotId";

        /// <summary>
        /// Workflow operation argument name for the snapshot name.
        /// </summary>
        private const string WorkflowOperationArgumentSnapshotName = "SnapshotName";

        /// <summary>
        /// Workflow operation argument name for the snapshot ID in VCSA.
        /// </summary>
        private const string WorkflowOperationArgumentSnapshotID = "SnapshotId";

        /// <summary>
        /// Id meaning the current VM state in the snapshot tree.
        /// </summary>
        private const int YouAreHereId = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="MachineService" /> class.
        /// </summary>
        /// <param name="sessionFactory">The session factory.</param>
        /// <param name="userService">The user service.</param>
        /// <param name="storageVolumeService">The storage volume service.</param>
        public MachineService(IBusinessSessionFactory sessionFactory, IUserService userService, IStorageVolumeService storageVolumeService)
        {
            this.SessionFactory = sessionFactory;
            this.UserService = userService;
            this.StorageVolumeService = storageVolumeService;
        }

        /// <summary>
        /// Gets or sets the session factory used to get a business session for virtual machine queries.
        /// </summary>
        /// <remarks>
        /// This property is set in the constructor; setter only for testing purposes.
        /// </remarks>
        /// <value>The session factory.</value>
        protected IBusinessSessionFactory SessionFactory { get; set; }

        /// <summary>
        /// Gets or sets the user service.
        /// </summary>
        /// <remarks>
        /// This property is set in the constructor; setter only for testing purposes.
        /// </remarks>
        /// <value>The user service.</value>
        protected IUserService UserService { get; set; }

        /// <summary>
        /// Gets or sets the storage volume service.
        /// </summary>
        /// <remarks>
        /// This property is set in the constructor; setter only for testing purposes.
        /// </remarks>
        /// <value>The storage volume service.</value>
        protected IStorageVolumeService StorageVolumeService { get; set; }

        /// <summary>
        /// Gets the machines for the current user.
        /// </summary>
        /// <returns>Does not return null.</returns>
        /// <remarks>Returns all non-component machines and any template components checked out by the user if they have the Manage Virtual Machines permission.</remarks>
        public virtual IServerBackedCollection<VirtualMachine> GetUserMachines()
        {
            var session = this.SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new[] { "Manage Virtual Machine" }));

            return session.GetRepository<VirtualMachine>()
                .GetAll()
                .Expand(vm => vm.PhysicalMachine.PhysicalController)
                .Expand(vm => vm.VMPerformance)
                .Expand(vm => vm.VirtualMachineProperties)
                .Expand(vm => vm.VirtualMachineTemplate.MachineOperations)
                .Expand(vm => vm.VirtualMachineTemplate.VirtualMachineTemplateProperties)
                .Expand(vm => vm.Components.First().AppServiceComponentTemplate)
                .Expand(vm => vm.Components.First().VirtualMachine)
                .Expand(vm => vm.Components.First().VirtualMachine.VirtualMachineTemplate)
                .Filter(vm => !vm.IsComponent)
                .Filter(vm => (vm.IsManaged || vm.MachineType == (byte)MachineTypeT.Physical) && vm.IsTemplate == false);
        }

        /// <summary>
        /// Gets the user machines that expiring in given time range.
        /// </summary>
        /// <param name="daysUntilExpiration">The days until expiration.</param>
        /// <returns>A list of <see cref="VirtualMachine" />. Does not return null.</returns>
        public virtual IServerBackedCollection<VirtualMachine> GetUserExpiringMachines(int daysUntilExpiration)
        {
            // The window is after now and up to now plus the given days, in local time. Zero or
            // negative days give an empty result.
            var expirationTime = DateTime.Now.AddDays(daysUntilExpiration);
            var session = this.SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new[] { "Manage Virtual Machine" }));
            return session.GetRepository<VirtualMachine>().GetAll()
                .Expand(vm => vm.VirtualMachineTemplate)
                .Expand(vm => vm.Components.First().AppServiceComponentTemplate)
                .Expand(vm => vm.Components.First().VirtualMachine)
                .Expand(vm => vm.Components.First().VirtualMachine.VirtualMachineTemplate)
                .Expand(vm => vm.Components.First().AppServiceComponentTemplate)
                .Filter(vm => (vm.IsManaged || vm.MachineType == (byte)MachineTypeT.Physical) && vm.IsTemplate == false && vm.Expires > DateTime.Now && vm.Expires <= expirationTime && !vm.IsComponent);
        }

        public virtual bool CanUserManageVirtualMachines()
        {
            return HttpContext.Current.User.IsInRole("Manage Virtual Machine");
        }

        /// <summary>
        /// Gets the total count of the machines the user can see for ByMachine and ByRole filter tree nodes (globals and sub groups). 
        /// This method calls Refresh Count and therefore will call the server.
        /// </summary>
        /// <returns>Sum of the count of the machines the user can see either because of the Machine Admin role of because of the Group scoping.</returns>
        public virtual int GetTotalMachinesCount()
        {
            // Without the role this returns 0 and makes no server call.
            if (HttpContext.Current.User.IsInRole("Manage Virtual Machine"))
            {
                var machines = this.GetUserMachines();
                machines.RefreshCount();
                return machines.TotalCount;
            }

            return 0;
        }

        /// <summary>
        /// Gets the total count of the machines a User has.
        /// This method calls Refresh Count and therefore will call the server.
        /// </summary>
        /// <param name="user">username of User to query.</param>
        /// <returns>Sum of the count of the machines the user roles and group assignment can see.</returns>
        public virtual int GetTotalMachinesCount(string user)
        {
            try
            {
                // Unlike the parameterless overload, this count applies no component, template or
                // managed-machine filter. Query errors are rethrown as validation errors.
                var session = this.SessionFactory.CreateSessionForUser(user, new Tuple<Type, string[]>(typeof(ManagementModelEntities), new[] { "Manage Virtual Machine" }));

                var machines = session.GetRepository<VirtualMachine>().GetAll();

                machines.RefreshCount();

                return machines.TotalCount;
            }
            catch (DataServiceQueryException e)
            {
                throw new ServiceValidationException(e.Message);
            }
        }

        /// <summary>
        /// Pulls up the total number of machines that are going to expire in the time passed into the method. Calls the server.
        /// </summary>
        /// <param name="daysUntilExpiration">
        /// The number of days until the machine expires. 
        /// </param>
        /// <returns>
        /// The total number of machines that are going to expire in the time passed into the method.
        /// </returns>
        public virtual int GetExpiringMachinesCount(int daysUntilExpiration)
        {
            if (HttpContext.Current.User.IsInRole("Manage Virtual Machine"))
            {
                var machines = this.GetUserExpiringMachines(daysUntilExpiration);

                machines.RefreshCount();

                return machines.TotalCount;
            }

            return 0;
        }

        /// <summary>
        /// Pulls up the total number of running user machines.
        /// </summary>
        /// <returns>Returns running machines in the user's view in the entire system.</returns>
        public virtual int GetRunningMachinesCount()
        {
            if (HttpContext.Current.User.IsInRole("Manage Virtual Machine"))
            {
                var session = this.SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new[] { "Manage Virtual Machine" }));
                // Running and stopped counts split the same filtered set of machines.
                var machines = session.GetRepository<VirtualMachine>().GetAll().Filter(vm => !vm.IsComponent).Filter(vm => vm.IsRunning).Filter(vm => (vm.IsManaged || vm.MachineType == (byte)MachineTypeT.Physical) && vm.IsTemplate == false);
                machines.RefreshCount();
                return machines.TotalCount;
            }

            return 0;
        }

        /// <summary>
        /// Pulls up the total number of stopped user machines.
        /// </summary>
        /// <returns>Returns stopped machines in the user's view in the entire system.</returns>
        public virtual int GetStoppedMachinesCount()
        {
            if (HttpContext.Current.User.IsInRole("Manage Virtual Machine"))
            {
                var session = this.SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new[] { "Manage Virtual Machine" }));
                var machines = session.GetRepository<VirtualMachine>().GetAll().Filter(vm => !vm.IsComponent).Filter(vm => !vm.IsRunning).Filter(vm => (vm.IsManaged || vm.MachineType == (byte)MachineTypeT.Physical) && vm.IsTemplate == false);
                machines.RefreshCount();
                return machines.TotalCount;
            }

            return 0;
        }

        /// <summary>
        /// Gets the day when the machines will expire with total number of machines.
        /// </summary>
        /// <param name="daysUntilExpiration">The days for the date time collection filter. If it'll expire in 7 days or less, insert <c>7</c> for this value.</param>
        /// <returns>A collection that maps a date time to how many machines will be expiring on that date.</returns>
        public virtual IDictionary<DateTime, int> GetExpiringMachinesInfo(int daysUntilExpiration)
        {
            if (HttpContext.Current.User.IsInRole("Manage Virtual Machine"))
            {
                var expirationTime = DateTime.Now.AddDays(daysUntilExpiration);
                var session = this.SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new[] { "Manage Virtual Machine" }));
                var vms =
                    session.GetRepository<VirtualMachine>()
                        .GetAll().Expand(vm => vm.VirtualMachineExt)
                        .Filter(vm => (vm.IsManaged || vm.MachineType == (byte)MachineTypeT.Physical) && vm.IsTemplate == false && vm.Expires != null && vm.Expires > DateTime.Now && vm.Expires <= expirationTime)
                        .ToList();
                // Machines are grouped by the local calendar date. For example, two machines
                // expiring at 09:00 and 17:00 on the same day give one entry with a count of 2.
                // Without the role, null is returned instead of an empty map.
                return vms.GroupBy(vm => vm.Expires.Value.Date).ToDictionary(g => g.Key, g => g.Count());
            }

            return null;
        }

        /// <summary>
        /// Gets the day when the machines will be destroyed with total number of machines.
        /// </summary>
        /// <param name="daysUntilDestruction">The days for the date time collection filter. If it'll destroyed in 7 days or less, insert <c>7</c> for this value.</param>
        /// <returns>A collection that maps a date time to how many machines will be destroyed on that date.</returns>
        public virtual IDictionary<DateTime, int> GetDestroyingMachineInfo(int daysUntilDestruction)
        {
            if (HttpContext.Current.User.IsInRole("Manage Virtual Machine"))
            {
                var destructionTime = DateTime.Now.AddDays(daysUntilDestruction);
                var session = this.SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new[] { "Manage Virtual Machine" }));
                var vms =
                    session.GetRepository<VirtualMachine>()
                        .GetAll()
                        .Expand(vm => vm.VirtualMachineExt)
                        .Filter(
                            vm =>
                            (vm.IsManaged || vm.MachineType == (byte)MachineTypeT.Physical) && vm.IsTemplate == false && vm.VirtualMachineExt.DestructionDate != null
                            && vm.VirtualMachineExt.DestructionDate > DateTime.Now && vm.VirtualMachineExt.DestructionDate <= destructionTime)
                        .ToList();
                // Destruction dates are grouped the same way, by calendar day.
                return vms.GroupBy(vm => vm.VirtualMachineExt.DestructionDate.Value.Date).ToDictionary(g => g.Key, g => g.Count());
            }

            return null;
        }

        /// <summary>
        /// Gets the machine by its id.
        /// </summary>
        /// <param name="machineId">The id of the machine.</param>
        /// <returns>The machine to be retrieved. Cannot be null.</returns>
        public virtual BaseMachine GetMachineById(Guid machineId)
        {
            var session = this.SessionFactory.CreateSession();

            return GetMachineById(machineId, session);
        }

        /// <summary>
        /// Gets the machines for bulk action.
        /// </summary>
        /// <param name="machineIds">The machine ids.</param>
        /// <returns>
        /// Collection of machines allowing the bulk actions. Never <see langword="null" />.
        /// </returns>
        /// <remarks>
        /// This method also checks whether the machine is marked for deletion or should be deleted
        /// automatically with the service/application.
        /// </remarks>
        public virtual IEnumerable<BaseMachine> GetMachinesForBulkAction(IEnumerable<Guid> machineIds)
        {
            var session = this.SessionFactory.CreateSession();

            var machines = new List<BaseMachine>();

            foreach (Guid machineId in machineIds)
            {
                // This runs one query per id. Ids that are not found or not visible to the user
                // are skipped silently, and a repeated id produces a repeated entry.
                var machine =
                    session.GetRepository<VirtualMachine>()
                        .GetAll()
                        .Expand(vm => vm.StateOperations)
                        .Expand(vm => vm.VirtualMachineProperties)
                        .Expand(vm => vm.VirtualMachineTemplate.MachineOperations)
                        .Expand(vm => vm.VirtualMachineTemplate.VirtualMachineTemplateProperties)
                        .Expand(vm => vm.AppServiceComponent.AppServiceVirtualMachine)
                        .Expand(vm => vm.Components)
                        .Expand(vm => vm.Components.FirstOrDefault().VirtualMachine)
                        .Filter(
                            vm =>
                                vm.VirtualMachineID == machineId)
                        .FirstOrDefault();

                if (machine != null)
                {
                    BaseMachine baseMachine = null;
                    // Cloud machines are only partly populated here, without the blueprint or
                    // reservation.
                    if (machine.MachineType == (byte)MachineTypeT.Cloud)
                    {
                        var amazonCloudMachine = new AmazonCloudMachine { VirtualMachine = machine };
                        this.PopulateAmazonMachine(amazonCloudMachine, session, false);
                        baseMachine = amazonCloudMachine;
                    }
                    else
                    {
                        baseMachine = new BaseMachine { VirtualMachine = machine };
                    }

                    machines.Add(baseMachine);
                }
            }

            return machines;
        }

        /// <summary>
        /// Saves the machine.
        /// </summary>
        /// <param name="machine">The machine to be saved. Cannot be null.</param>
        /// <param name="machineCustomProperties">The editable custom properties of the machine. Cannot be null.</param>
        /// <param name="hardwareCustomProperties">The hardware custom properties.</param>
        /// <param name="user">The user making the service call.  Cannot be null, and must be a managed virtual machine.</param>
        public virtual void SaveMachine(BaseMachine machine, IEnumerable<EditableCustomProperty> machineCustomProperties, IEnumerable<EditableCustomProperty> hardwareCustomProperties, System.Security.Principal.IPrincipal user)
        {
            // Nothing is saved, and no error is raised, when the machine or user is null or the
            // machine is not managed.
            if (machine != null && user != null && machine.VirtualMachine.IsManaged)
            {
                var session = this.SessionFactory.CreateSession();
                var managementContext = session.GetContext<ManagementModelEntities>();
                var machineToPersist = this.GetMachineById(machine.VirtualMachine.VirtualMachineID, session);

                if (machineToPersist != null)
                {
                    var workflowTasks = new List<Action>();

                    // the user can edit custom properties iff they have the Manage Any Group Virtual Machine role on the machine's managing group, or if they have the Manage Hosts role
                    var canEditPermission = user.IsInRole(ModelExtensions.ToGroupScopedTaskName(machine.VirtualMachineExt.GroupName, "Manage Any Group Virtual Machine"));
                    var canEditHardware = user.IsInRole("Manage Hosts");
                    var canEditProperties = canEditPermission || canEditHardware;

                    // This may throw OwnerDoesNotExist before anything is saved. It also queues
                    // workflow calls but does not run them.
                    UpdateBaseMachine(machine, machineToPersist, machineCustomProperties, user, canEditProperties, managementContext, workflowTasks, session);

                    IList<RequestProperty> updatedPropertiesList = null;
                    var cloudMachine = machine as AmazonCloudMachine;
                    var cloudMachineToPersist = machineToPersist as AmazonCloudMachine;
                    if (cloudMachine != null && cloudMachineToPersist != null)
                    {
                        updatedPropertiesList = UpdateCloudMachineProperties(cloudMachine, cloudMachineToPersist);
                    }

                    // update the VM to stage the changes in the DataContext
                    session.GetRepository<VirtualMachine>().Update(machineToPersist.VirtualMachine);
                    // A configure request is added only when cloud-side properties actually
                    // changed.
                    if (updatedPropertiesList != null && updatedPropertiesList.Any())
                    {
                        AddCloudRequest(session, machineToPersist.VirtualMachine, updatedPropertiesList);
                    }

                    // call save on the business session to save update
                    session.Save();

                    // now that the data has been saved, do any queued workflow operations (we don't want the workflow starting if something fails during save)
                    foreach (var workflowTask in workflowTasks)
                    {
                        // Queued tasks run only after the save succeeds. If a task throws, the
                        // saved data stays saved and the remaining tasks do not run.
                        workflowTask();
                    }
                }
            }
        }

        /// <summary>
        /// Gets a reconfigure request that contains resource data from the machine.  The request will be set for immediate
        /// execution with no reservation change request.
        /// </summary>
        /// <param name="machine">The machine from which the request will be built.  Cannot be null.</param>
        /// <returns>An immediate reconfigure request containing resource data from the machine.  Does not return null.</returns>
        public virtual ResourceRequest GetReconfigureRequest(BaseMachine machine)
        {
            // The volume and adapter lists start empty. HasReconfigureChanges compares their
            // counts with the machine's current lists, so callers must fill them in. Memory must
            // have a value, while a missing CPU count becomes 0.
            return new ResourceRequest()
            {
                StorageVolumes = new Collection<StorageVolume>(),
                NetworkAdapters = new Collection<NetworkAdapter>(),
                Cpu = machine.VirtualMachine.VMCPUs.GetValueOrDefault(),
                Memory = (int)machine.VirtualMachine.VMTotalMemoryMB.Value,
                VirtualMachineId = machine.VirtualMachineId,
                RequestingUser = machine.OwnerId
            };
        }

        /// <summary>
        /// Validates the specified machine with the specified request prior to performing a reconfigure.
        /// </summary>
        /// <param name="machine">The machine that will be reconfigured.  Cannot be null.</param>
        /// <param name="reconfigureRequest">The request to use for validation.  Cannot be null.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "This code catches allows validation errors to be displayed as messages in the web app.")]
        public void ReconfigureMachine(BaseMachine machine, ResourceRequest reconfigureRequest)
        {
            // A request that changes nothing is accepted silently. Validation errors are thrown
            // before any reconfigure request is created.
            if (HasReconfigureChanges(machine, reconfigureRequest))
            {
                ValidateReconfigureMachine(machine, reconfigureRequest);

                string result;
                try
                {
                    result = ReconfigureVMRequestHelper.CreateRequest(reconfigureRequest);
                }
                catch (Exception e)
                {
                    result = e.Message;
                }

                // CreateRequest reports an error as a non-empty string. Thrown exceptions are
                // turned into the same kind of string, so both are shown to the user the same way.
                if (!string.IsNullOrEmpty(result))
                {
                    throw new ServiceValidationException { ValidationErrors = new[] { result } };
                }
            }
        }

        /// <summary>
        /// Executes the reconfigure machine.
        /// </summary>
        /// <param name="machine">The machine.</param>
        /// <param name="scheduledDate">The scheduled date.</param>
        public virtual void ExecuteReconfigureMachine(BaseMachine machine, DateTime? scheduledDate)
        {
            try
            {
                var session = this.SessionFactory.CreateSession();
                var managementContext = session.GetContext<ManagementModelEntities>();
                // A date given means scheduled (2); otherwise the reconfigure runs immediately
                // (1).
                byte executionType = scheduledDate.HasValue ? (byte)2 : (byte)1;

                ReconfigureVMHelper.UpdateExecution(managementContext, machine.VirtualMachine, executionType, scheduledDate);
                session.Save();
            }
            catch (Exception e)
            {
                throw new ServiceValidationException { ValidationErrors = new[] { e.Message } };
            }
        }

        /// <summary>
        /// Cancels the reconfigure machine.
        /// </summary>
        /// <param name="machine">The machine.</param>
        public virtual void CancelReconfigureMachine(BaseMachine machine)
        {
            try
            {
                var session = this.SessionFactory.CreateSession();
                var managementContext = session.GetContext<ManagementModelEntities>();

                // The cancel is recorded under the current web user's name.
                ReconfigureVMHelper.CancelReconfigure(managementContext, machine.VirtualMachine, HttpContext.Current.User.Identity.Name);
                session.Save();
            }
            catch (Exception e)
            {
                throw new ServiceValidationException { ValidationErrors = new[] { e.Message } };
            }
        }

        /// <summary>
        /// Gets the reconfigure network names that are available.
        /// </summary>
        /// <param name="machine">The machine for which to grab networks.</param>
        /// <returns>The reconfigure network names that are available.</returns>
        public virtual IEnumerable<string> GetAvailableReconfigureNetworkNames(BaseMachine machine)
        {
            if (machine != null && machine.VirtualMachine != null && machine.VirtualMachine.HostReservation != null)
            {
                var machineReservation = machine.VirtualMachine.HostReservation;
                var session = this.SessionFactory.CreateSession();
                return session.GetRepository<HostNicToReservation>().GetAll().Filter<HostNicToReservation>(hnr => hnr.HostReservationID == machineReservation.HostReservationID).Project(hnr => hnr.HostNic.HostNicName).ToList();
            }

            // Null, not an empty list, means the machine has no reservation.
            return null;
        }

        /// <summary>
        /// Gets machine expiration reminder info.
        /// </summary>
        /// <param name="machine">The machine.</param>
        /// <returns>Returns the machine info as VCALENDER string, returns Empty string if no machine provided.</returns>
        public virtual string GetExpirationReminder(VirtualMachine machine)
        {
            var body = new StringBuilder();
            if (machine != null)
            {
                // Required ICS fields: UID, DTSTAMP, DTSTART, (DTEND OR DURATION)
                // Not required but nice to have: DESCRIPTION, LOCATION, SUMMARY
                // From: http://www.ietf.org/rfc/rfc2445.txt
                body.AppendLine("BEGIN:VCALENDAR");

                // REQUIRED
                body.AppendLine("VERSION:2.0");
                body.AppendLine("METHOD:PUBLISH");
                body.AppendLine("BEGIN:VEVENT");
                // Expires must have a value. The start and end are both the expiry instant in UTC,
                // giving a zero-length event.
                body.AppendLine(string.Format(CultureInfo.CurrentCulture, "DTSTART;VALUE=DATE:{0:yyyyMMdd\\THHmm00\\Z}", machine.Expires.Value.ToUniversalTime()));
                body.AppendLine(string.Format(CultureInfo.CurrentCulture, "DTEND;VALUE=DATE:{0:yyyyMMdd\\THHmm00\\Z}", machine.Expires.Value.ToUniversalTime()));
                body.AppendLine(string.Format(CultureInfo.CurrentCulture, "DTSTAMP:{0:yyyyMMdd\\THHmmss\\Z}", DateTime.Now.ToUniversalTime()));

                // NICE TO HAVE
                body.AppendLine("TRANSP:TRANSPARENT");
                body.AppendLine("SEQUENCE:0");
                // The UID is derived only from the machine id, so the same machine always produces
                // the same UID.
                body.AppendLine(string.Format(CultureInfo.CurrentCulture, "UID:{0}", machine.VirtualMachineID.ToString().Replace('-', '0')));
                body.AppendLine(string.Format(CultureInfo.CurrentCulture, "SUMMARY:Virtual Machine {0} Expires Today", machine.VirtualMachineName));
                body.AppendLine("PRIORITY:5");
                body.AppendLine("X-MICROSOFT-CDO-IMPORTANCE:1");
                body.AppendLine("CLASS:PUBLIC");
                body.AppendLine("BEGIN:VALARM");
                // A zero offset makes the alarm fire at the event's start.
                body.AppendLine("TRIGGER:-PT0M");
                body.AppendLine("ACTION:DISPLAY");
                body.AppendLine("DESCRIPTION:Reminder");
                body.AppendLine("END:VALARM");
                body.AppendLine("END:VEVENT");
                body.AppendLine("END:VCALENDAR");
            }

            // An empty string is returned when no machine is given.
            return body.ToString();
        }

        /// <summary>
        /// Exports the certificate of the VM.
        /// </summary>
        /// <param name="machine">The machine.</param>
        /// <returns>For a Managed VM we return back the certificate and for Visible VM we export with an empty string.</returns>
        public virtual string ExportCertificate(VirtualMachine machine)
        {
            if (machine != null)
            {
                string certificate = this.GetCertificate(machine);

                // A missing instance or key pair is reported as a missing key pair and thrown.
                if (certificate == null)
                {
                    LoggingService.LogError(ValidationMessages.LoggingError, "MachineService.ExportCertificate", ValidationMessages.ReservationMissingKeyPair);
                    throw new ServiceValidationException() { ValidationErrors = new[] { ValidationMessages.ReservationMissingKeyPair } };
                }

                // InBasic SSHEncoder always assumes Environment.NewLine is a \r\n so it doesn't properly decode the pasted private key
                certificate = certificate.Replace("\n", Environment.NewLine);

                return certificate;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Does the machine workflow event.
        /// </summary>
        /// <param name="machineIds">The machine ids.</param>
        /// <param name="eventName">Name of the event.</param>
        /// <param name="data">The data.</param>
        public virtual void DoMachineWorkflowEvent(IEnumerable<Guid> machineIds, string eventName, object data)
        {
            var session = this.SessionFactory.CreateSession();

            foreach (Guid machineId in machineIds)
            {
                DoMachineWorkflowEvent(session, machineId, eventName, data);
            }
        }
        
        /// <summary>
        /// Does the operation
        /// </summary>
        /// <param name="machineIds">The machine ids.</param>
        /// <param name="operationName">The operation's name</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "This code ignores the input exception and throws a service validation exception for the Web UI layer.")]
        public virtual void DoMachineOperation(IEnumerable<Guid> machineIds, string operationName)
        {
            var session = this.SessionFactory.CreateSession();
            var managementContext = session.GetContext<ManagementModelEntities>();
            try
            {
                // The first failure stops the loop. Operations already fired for earlier machines
                // are not undone.
                foreach (Guid machineId in machineIds)
                {
                    OperationHelpers.FireMachineOperationEvent(managementContext, machineId, operationName);
                }
            }
            catch (Exception ex)
            {
                LoggingService.LogError(ValidationMessages.LoggingError, "MachineService.DoMachineOperation", ex);
                var errors = new[] { ex.Message };
                throw new ServiceValidationException { ValidationErrors = errors };
            }
        }

        /// <summary>
        /// Does the machine destroy operation.
        /// </summary>
        /// <param name="machines">The machine ids.</param>
        /// <param name="eventName">Name of the event.</param>
        /// <param name="deleteVolumes">if true, volumes should be deleted after machine deletion. May be ignored for machines which do not support this option.</param>
        public virtual void DestroyMachines(IEnumerable<BaseMachine> machines, string eventName, bool deleteVolumes)
        {
            var session = this.SessionFactory.CreateSession();

            foreach (var machine in machines)
            {
                // A non-null Components collection takes this branch even when it is empty. In
                // this branch only cloud-type components get the delete-volumes property, not the
                // parent machine.
                if (machine.VirtualMachine.Components != null)
                {
                    var vm =
                        session.GetRepository<VirtualMachine>()
                            .GetAll()
                            .Expand(v => v.Components.FirstOrDefault().AppServiceComponentTemplate)
                            .Expand(v => v.Components.FirstOrDefault().VirtualMachine.VirtualMachineProperties)
                            .Expand(v => v.VirtualMachineTemplate.AppServiceTemplate)
                            .Expand(v => v.HostReservation.ProvisioningGroup)
                            .Filter(v => v.VirtualMachineID == machine.VirtualMachine.VirtualMachineID)
                            .FirstOrDefault();

                    foreach (var componentMachine in machine.VirtualMachine.Components)
                    {
                        // A component is matched by machine id, and only if its machine is a cloud
                        // machine.
                        var component = vm.Components.FirstOrDefault(c => c.VirtualMachine != null && c.VirtualMachine.MachineType == (byte)MachineTypeT.Cloud && c.VirtualMachine.VirtualMachineID == componentMachine.VirtualMachine.VirtualMachineID);
                        if (component != null)
                        {
                            var amazonMachine = new AmazonCloudMachine { VirtualMachine = component.VirtualMachine };
                            this.PopulateAmazonMachine(amazonMachine, session, false);
                            SetDeleteVolumesProperty(deleteVolumes, amazonMachine, session);
                        }
                    }
                }
                else
                {
                    SetDeleteVolumesProperty(deleteVolumes, machine, session);
                }

                // The destroy event is fired for the listed machine only; no separate events are
                // fired for its components.
                DoMachineWorkflowEvent(session, machine.VirtualMachine.VirtualMachineID, eventName, null);
            }
        }

        /// <summary>
        /// Changes the lease.
        /// </summary>
        /// <param name="machineId">The machine id.</param>
        /// <param name="newExpiration">The new expiration.</param>
        public virtual void ChangeLease(Guid machineId, DateTime? newExpiration)
        {
            // The new expiration, which may be null, is passed as the event's data.
            this.DoMachineWorkflowEvent(new[] { machineId }, "Change Lease", newExpiration);
        }

        /// <summary>
        /// Gets a list of the Amazon EC2 Elastic IP addresses which can be assigned to the specified EC2 machine.
        /// </summary>
        /// <param name="amazonMachine">The amazon machine.</param>
        /// <returns>The Amazon EC2 Elastic IP addresses which can be assigned to the specified EC2 machine.</returns>
        public virtual IEnumerable<ElasticIpAddress> GetAvailableElasticIPAddresses(AmazonCloudMachine amazonMachine)
        {
            // VPC machines can only use VPC-scoped addresses and others only standard ones. An
            // address counts as usable if it is free or already assigned to this same instance.
            string scope = amazonMachine.IsVirtualPrivateCloud ? "vpc" : "standard";
            var availabilityZone = amazonMachine.AvailabilityZone;
            var instanceId = amazonMachine.AmazonInstance.Id;

            return availabilityZone.Region.ElasticIpAddresses
                                                            .Where(eip => eip.Scope == scope)
                                                            .Where(eip => eip.Status == "available" || (eip.Status == "in-use" && eip.Instance != null && eip.Instance.Id == instanceId))
                                                            .OrderBy(eip => eip.Address);
        }

        /// <summary>
        /// Gets a specific <see cref="ElasticLoadBalancer"/> by its id.
        /// </summary>
        /// <param name="loadBalancerId">The load balancer id.</param>
        /// <returns>The loadbalancer with the specified id; otherwise <see langword="null"/>.</returns>
        public virtual ElasticLoadBalancer GetLoadBalancerById(int loadBalancerId)
        {
            var session = this.SessionFactory.CreateSession();
            return session.GetRepository<ElasticLoadBalancer>().GetById(loadBalancerId);
        }

        /// <summary>
        /// Gets the load balancer instance state for the specified amazon instance.
        /// </summary>
        /// <param name="instanceId">The instance id.</param>
        /// <returns>The load balancer instance state for the specified amazone instance; otherwise <see langword="null"/>.</returns>
        public virtual ElasticLoadBalancerInstanceState GetLoadBalancerInstanceStateForAmazonInstance(int instanceId)
        {
            var session = this.SessionFactory.CreateSession();
            return session.GetRepository<ElasticLoadBalancerInstanceState>().GetAll().Filter(lbi => lbi.Instance.Id == instanceId).FirstOrDefault();
        }

        /// <summary>
        /// Gets a list of possible virtual volume (aka EBS) devices.
        /// </summary>
        /// <remarks>
        /// The available devices to use are
        /// <list type="number">
        ///     <item><description>xvdf..xvdo </description></item>
        ///     <item><description>/dev/sdf..sdo</description></item>
        /// </list>
        /// </remarks>
        /// <returns>A list of possible virtual volume devices.</returns>
        public virtual IEnumerable<string> GetStorageVolumeDevices()
        {
            // 102 is the character code of 'f', and 'p' - 'f' is 10, so this yields xvdf through
            // xvdo.
            var xvddevices = Enumerable.Range(102, 'p' - 'f').Select(i => "xvd" + (char)i).ToArray();
            var sddevices = Enumerable.Range(102, 'p' - 'f').Select(i => "/dev/sd" + (char)i).ToArray();
            // Union keeps first-seen order, so the 10 xvd names come before the 10 /dev/sd names,
            // 20 in total.
            return xvddevices.Union(sddevices);
        }

        /// <summary>
        /// Gets the machine with all of it's snapshots loaded; its virtual machine is null if the Virtual machine
        /// is not found or if the user does not have permission to it.
        /// </summary>
        /// <param name="machineId">The machine id.</param>
        /// <returns>The machine with snapshot details.</returns>
        public virtual BaseMachine GetMachineWithSnapshots(Guid machineId)
        {
            IBusinessSession session = this.SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new[] { "Manage Virtual Machine", "Manage Enterprise Virtual Machines" }));
            VirtualMachine machine =
                session.GetRepository<VirtualMachine>()
                    .GetAll()
                    .Expand(vm => vm.VirtualMachineProperties)
                    .Expand(vm => vm.VirtualMachineTemplate.VirtualMachineTemplateProperties)
                    .Expand(vm => vm.VMSnapshots.First().Parent)
                    .Expand(vm => vm.VMSnapshots.First().Children)
                    .Expand(vm => vm.HostReservation.HostReservationStats)
                    .Expand(vm => vm.HostReservation.HostReservationToStorages.FirstOrDefault().HostReservationToStorageStats)
                    .Expand(vm => vm.HostReservation.HostReservationToStorages.FirstOrDefault().HostToStorage.Storage)
                    .Expand(vm => vm.VMDiskHardware.FirstOrDefault().HostToStorage.Storage)
                    .Filter(vm => vm.VirtualMachineID == machineId)
                    .FirstOrDefault();

            if (machine != null)
            {
                var snapshots = machine.VMSnapshots;
                if (snapshots != null)
                {
                    foreach (var snapshot in snapshots)
                    {
                        // The back-reference to the machine is set because DeleteMachineSnapshot
                        // reads snapshot.VirtualMachine.VirtualMachineTemplate through it.
                        snapshot.VirtualMachine = machine;
                        if (snapshot.IsCurrentSnapshot != null)
                        {
                            // In VCSA, the active snapshot is marked as current. In ViClient, there wasn't an active snapshot
                            // so we create a dummy snapshot node to represent that. Because this design is integrated with ViClient,
                            // we simulate that design by inserting a dummy node.
                            if (snapshot.IsCurrentSnapshot.Value)
                            {
                                // The placeholder uses Id -1 (YouAreHereId) and copies the real
                                // snapshot's description and external id. It is inserted as the
                                // first child, so it shows up directly under the snapshot that was
                                // current.
                                var youAreHere = new VMSnapshot
                                {
                                    Id = YouAreHereId,
                                    Children = new Collection<VMSnapshot>(),
                                    Description = snapshot.Description,
                                    ExternalSnapshotId = snapshot.ExternalSnapshotId,
                                    IsCurrentSnapshot = true,
                                    Name = Common.Resources.CommonLabels.YouAreHere,
                                    Parent = snapshot,
                                    VirtualMachine = snapshot.VirtualMachine
                                };
                                snapshot.Children.Insert(0, youAreHere);

                                // The flag is cleared on the real snapshot so that only the
                                // placeholder reports itself as current.
                                snapshot.IsCurrentSnapshot = false;
                            }
                        }
                    }
                }  
            }      

            // A BaseMachine is returned even when the query finds nothing. In that case its
            // VirtualMachine is null, and that null is the signal for "not found or not
            // permitted".
            BaseMachine machineFull = new BaseMachine();
            machineFull.VirtualMachine = machine;
            return machineFull;
        }

        /// <summary>
        /// Determines whether a snapshot operation [create, delete, revert] is already in progress for the virtual machine.
        /// </summary>
        /// <param name="machine">
        /// The machine.
        /// </param>
        /// <returns>
        /// True if a snapshot operation is already in progress for the virtual machine, otherwise False.
        /// </returns>
        public virtual bool IsSnapshotOperationInProgress(BaseMachine machine)
        {
            if (machine != null && machine.VirtualMachine != null)
            {
                Guid machineId = machine.VirtualMachine.VirtualMachineID;
                IBusinessSession session = this.SessionFactory.CreateSession();
                // Any argument row that pairs one of the three snapshot operation names with this
                // machine id counts as "in progress". The value is compared against
                // machineId.ToString(), which is the same format the operation creators write.
                var op = 
                    session.GetRepository<WorkflowOperationArgument>().GetAll()
                    .Filter(
                        woa =>
                        (woa.WorkflowOperation.OperationName == ApplySnapshotOperationName || woa.WorkflowOperation.OperationName == CreateSnapshotOperationName || woa.WorkflowOperation.OperationName == DeleteSnapshotOperationName)
                        && woa.Name == WorkflowOperationArgumentVirtualMachineID && woa.Value == machineId.ToString())
                    .FirstOrDefault();
                return op != null;
            }

            return false;
        }

        /// <summary>
        /// Determines whether a console ticket request operation is already in progress for the virtual machine.
        /// </summary>
        /// <param name="machine">The machine.</param>
        /// <returns>True if a console ticket request operation is already in progress for the virtual machine, otherwise False.</returns>
        public virtual bool IsConsoleTicketRequestOperationInProgress(BaseMachine machine)
        {
            if (machine != null && machine.VirtualMachine != null)
            {
                Guid machineId = machine.VirtualMachine.VirtualMachineID;
                IBusinessSession session = this.SessionFactory.CreateSession();
                var op =
                    session.GetRepository<WorkflowOperationArgument>().GetAll()
                    .Filter(
                        woa =>
                        woa.WorkflowOperation.OperationName == RequestConsoleTicketOperationName
                        && woa.Name == WorkflowOperationArgumentVirtualMachineID && woa.Value == machineId.ToString())
                    .FirstOrDefault();
                return op != null;
            }

            return false;
        }

        /// <summary>
        /// Note: Unfortunately, we can only revert to the current snapshot through the CM API. So we have to mark
        /// the desired snapshot (that we want to revert to) as current before we can actually revert to it. Further,
        /// marking a snapshot as current does not result in a Dirty Shutdown if the machine is running. In VCSA, marking
        /// a snapshot as current unto itself is a NOOP.
        /// </summary>
        /// <param name="machine">The machine.</param>
        /// <param name="snapshot">The snapshot.</param>
        public virtual void ApplyMachineSnapshot(BaseMachine machine, VMSnapshot snapshot)
        {
            if (machine != null && machine.VirtualMachine != null && snapshot != null)
            {
                IBusinessSession session = this.SessionFactory.CreateSession();
                
                // Only the first snapshot flagged current is cleared. A snapshot whose flag is
                // null counts as not current.
                VMSnapshot currentSnapshot = machine.VirtualMachine.VMSnapshots != null ? machine.VirtualMachine.VMSnapshots.FirstOrDefault(s => s.IsCurrentSnapshot.GetValueOrDefault()) : null;
                if (currentSnapshot != null)
                {
                    currentSnapshot.IsCurrentSnapshot = false;
                    session.GetRepository<VMSnapshot>().Update(currentSnapshot);
                }

                DoMachineSnapshotOperation(machine, snapshot, ApplySnapshotOperationName, session);
            }
        }

        /// <summary>
        /// Deletes a machine's snapshot.
        /// </summary>
        /// <param name="machine">The machine.</param>
        /// <param name="snapshot">The snapshot.</param>
        public virtual void DeleteMachineSnapshot(BaseMachine machine, VMSnapshot snapshot)
        {
            if (machine != null && machine.VirtualMachine != null && snapshot != null)
            {
                IBusinessSession session = this.SessionFactory.CreateSession();
                var vmSnapshotRepository = session.GetRepository<VMSnapshot>();

                // The stored total storage is reduced by the larger of the template's two disk
                // sizes, with null counted as 0. For example, DiskSizeMaxGB 40 and DiskSize0GB 20
                // subtract 40 GB; if both are null, nothing is subtracted.
                long diskSize = Math.Max(snapshot.VirtualMachine.VirtualMachineTemplate.DiskSizeMaxGB ?? 0, snapshot.VirtualMachine.VirtualMachineTemplate.DiskSize0GB ?? 0);

                snapshot.VirtualMachine.VMTotalStorageGB -= diskSize;
                vmSnapshotRepository.Update(snapshot);

                if (snapshot.Children != null)
                {
                    // The deleted snapshot's children are re-parented to its own parent so the
                    // tree stays connected. For example, A > B > C becomes A > C when B is
                    // deleted.
                    foreach (var child in snapshot.Children)
                    {
                        if (child.IsCurrentSnapshot != null)
                        {
                            // If IsCurrentSnapshot is not a boolean, then we are dealing with ViClient for which this code is a no-op that would break the UI.
                            if (child.IsCurrentSnapshot.Value)
                            {
                                continue;
                            }
                        }

                        child.Parent = snapshot.Parent;
                        vmSnapshotRepository.Update(child);
                    }
                }

                // The delete is staged before the workflow operation is created. The operation's
                // arguments are read from the in-memory snapshot object, so its Id, name and
                // external id are still available.
                vmSnapshotRepository.Delete(snapshot);
                DoMachineSnapshotOperation(machine, snapshot, DeleteSnapshotOperationName, session);
            }
        }

        /// <summary>
        /// Creates the machine snapshot.
        /// </summary>
        /// <param name="snapshot">The snapshot. Must not be null.</param>
        /// <returns>The workflow operation id of the create request's; null if the operation was not found to create. Also can be null if there is no VM in the snapshot.</returns>
        public virtual int? CreateMachineSnapshot(VMSnapshot snapshot)
        {
            if (snapshot != null && snapshot.VirtualMachine != null)
            {
                VirtualMachine machine = snapshot.VirtualMachine;
                ValidateCreateSnapshot(machine, snapshot);

                var arguments = new[] 
                { 
                    new WorkflowOperationArgument 
                    { 
                        Name = WorkflowOperationArgumentVirtualMachineID, 
                        Value = machine.VirtualMachineID.ToString() 
                    }, 
                    new WorkflowOperationArgument 
                    { 
                        Name = "NewSnapshotName", 
                        Value = snapshot.Name 
                    },
                    new WorkflowOperationArgument 
                    { 
                        Name = "NewSnapshotDescription", 
                        Value = snapshot.Description 
                    },
                    new WorkflowOperationArgument 
                    { 
                        Name = "NewSnapshotMemoryDump", 
                        Value = snapshot.IsMemorySnapshot.GetValueOrDefault().ToString()
                    },
                    new WorkflowOperationArgument
                    {
                        Name = "NewSnapshotQuiesce",
                        Value = bool.TrueString
                    }
                };

                IBusinessSession session = this.SessionFactory.CreateSession();
                var op = OperationHelpers.CreateWorkflowOperation(
                    session.GetContext<ManagementModelEntities>(), CreateSnapshotOperationName, arguments);

                if (op != null)
                {
                    // Returning null means no operation was created. Callers then have no id to
                    // poll with.
                    return op.Id;
                }
            }

            // if we don't have a snapshot then means that it failed
            return null;
        }

        /// <summary>
        /// Determines the status of the create snapshot operation.
        /// </summary>
        /// <param name="snapshot">The snapshot.</param>
        /// <param name="operationId">The operation id.</param>
        /// <returns>In Progress if still going, success if everything was completed, failed otherwise.</returns>
        public virtual CreationStatus GetCreateMachineSnapshotStatus(VMSnapshot snapshot, int operationId)
        {
            IBusinessSession session = this.SessionFactory.CreateSession();
            WorkflowOperation operation = session.GetRepository<WorkflowOperation>().GetById(operationId);
            // Status depends on what is left. While the operation row still exists, the status is
            // InProgress. Once the row is gone, the status is Success if a snapshot with the same
            // name exists on the same machine and Failed if not. If the snapshot or its machine is null, the status
            // stays InProgress even after the operation is gone.
            if (operation == null && snapshot != null && snapshot.VirtualMachine != null)
            {
                Guid snapshotMachineId = snapshot.VirtualMachine.VirtualMachineID;
                VMSnapshot result = 
                    session.GetRepository<VMSnapshot>().GetAll()
                    .Filter(vm => vm.Name == snapshot.Name && vm.VirtualMachine.VirtualMachineID == snapshotMachineId)
                    .FirstOrDefault();

                if (result == null)
                {
                    return CreationStatus.Failed;
                }

                return CreationStatus.Success;
            }

            return CreationStatus.InProgress;
        }

        /// <summary>
        /// Requests a KVM console ticket for the specified machine.
        /// </summary>
        /// <param name="machine">The machine.</param>
        /// <returns>The workflow operation id of the request's operation.</returns>
        public virtual int? RequestConsoleTicket(VirtualMachine machine)
        {
            WorkflowOperationArgument[] arguments =
            {
                new WorkflowOperationArgument 
                { 
                    Name = WorkflowOperationArgumentVirtualMachineID, 
                    Value = machine.VirtualMachineID.ToString() 
                }
            };

            IBusinessSession session = this.SessionFactory.CreateSession();
            var op = OperationHelpers.CreateWorkflowOperation(session.GetContext<ManagementModelEntities>(), RequestConsoleTicketOperationName, arguments);
            return op.Id;
        }

        /// <summary>
        /// Gets the console ticket request's operation status.
        /// </summary>
        /// <param name="operationId">The operation id.</param>
        /// <returns>Success as long as the request operation is gone, InProgress otherwise.</returns>
        public virtual CreationStatus GetConsoleTicketRequestStatus(int operationId)
        {
            IBusinessSession session = this.SessionFactory.CreateSession();
            WorkflowOperation operation = session.GetRepository<WorkflowOperation>().GetById(operationId);
            // Success only means the operation row no longer exists; the request's outcome is not
            // checked.
            if (operation == null)
            {
                return CreationStatus.Success;
            }

            return CreationStatus.InProgress;
        }

        /// <summary>
        /// Gets the certificate of the VM.
        /// </summary>
        /// <remarks>Some VMs do not have a certificate.</remarks>
        /// <param name="machine">The machine.</param>
        /// <returns>The unencrypted certificate; otherwise <see langword="null"/>.</returns>
        protected virtual string GetCertificate(VirtualMachine machine)
        {
            IBusinessSession session = this.SessionFactory.CreateSession();
            WellaNor.AmazonWSModel.Instance instance = session.GetRepository<Instance>().GetAll().Expand(am => am.KeyPair).Filter(am => am.VirtualMachineId == machine.VirtualMachineID).FirstOrDefault();

            if ((instance == null) || (instance.KeyPair == null))
            {
                return null;
            }

            return global::WellaNor.Repository.ScramblerHelpersClient.Unscramble(instance.KeyPair.SecretKey);
        }

        /// <summary>
        /// Any failure firing the event, not just an endpoint failure, ends in a
        /// ServiceValidationException carrying the message. The bulk callers loop over machines
        /// with this method, so the first failing machine stops the loop, and events already fired
        /// for earlier machines stay fired.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Catching certain exceptions that shouldn't stop removal from happening.")]
        private static void DoMachineWorkflowEvent(IBusinessSession session, Guid machineId, string eventName, object data)
        {
            var errors = new List<string>();
            var identityToken = new IdentityToken()
            {
                User = System.Web.HttpContext.Current.User.Identity.Name,
                ImpersonatingUser = string.Empty
            };

            try
            {
                var managementModelContext = session.GetContext<ManagementModelEntities>();
                OperationHelpers.FireVirtualMachineEvent(managementModelContext, machineId, eventName, identityToken, data);
            }
            catch (EndpointNotFoundException e)
            {
                LoggingService.LogError(ValidationMessages.LoggingError, "MachineService.DoMachineWorkflowEvent", e);
                // For an unreachable endpoint the innermost exception's message is reported, not
                // the outer wrapper's message. Only this case is logged; any other exception is
                // only reported.
                var ex = e.GetBaseException();
                errors.Add(ex.Message);
            }
            catch (Exception e)
            {
                errors.Add(e.Message);
            }

            if (errors.Count > 0)
            {
                throw new ServiceValidationException { ValidationErrors = errors };
            }
        }

        /// <summary>
        /// The flag applies only to Amazon machines with at least one volume. For any other machine
        /// the deleteVolumes argument has no effect.
        /// </summary>
        private static void SetDeleteVolumesProperty(bool deleteVolumes, BaseMachine machine, IBusinessSession session)
        {
            var amazonMachine = machine as AmazonCloudMachine;
            if (deleteVolumes && amazonMachine != null && amazonMachine.Volumes != null && amazonMachine.Volumes.Any())
            {
                VirtualMachineProperty property = new VirtualMachineProperty { PropertyName = "__amazon.deleteVolumes", PropertyValue = "true", VirtualMachine = machine.VirtualMachine };
                session.GetRepository<VirtualMachineProperty>().Add(property);
            }
        }

        private static void ValidateReconfigureMachine(BaseMachine machine, ResourceRequest reconfigureRequest)
        {
            // The limit is raised to the machine's current adapter count, so a machine already
            // above its limit can keep the adapters it has. For example, with a limit of 2 and 3
            // current adapters, a request with 3 passes and a request with 4 fails. If the result
            // is 0, the check is skipped.
            int? maxNetworks = machine.ReconfigureMaxNetworks == null ? (int?)null : Math.Max(machine.ReconfigureMaxNetworks.Value, machine.Networks.Count());
            int resultNetworkCount = (reconfigureRequest.NetworkAdapters != null) ? reconfigureRequest.NetworkAdapters.Count : 0;
            if ((maxNetworks.HasValue && maxNetworks.Value != 0) && (resultNetworkCount > maxNetworks.Value))
            {
                throw new ServiceValidationException { ValidationErrors = new[] { string.Format(CultureInfo.CurrentCulture, ValidationMessages.ReconfigureMaxNetworksExceeded, maxNetworks) } };
            }

            // Execution type 2 means scheduled, matching ExecuteReconfigureMachine, which uses 2
            // when a date is given and 1 otherwise. A scheduled request must carry a date.
            if (reconfigureRequest.ExecutionType == 2)
            {
                if (!reconfigureRequest.Schedule.HasValue)
                {
                    throw new ServiceValidationException { ValidationErrors = new[] { ValidationMessages.ReconfigureScheduleDateRequired } };
                }
            }
        }

        private static void LoadReconfigureNetworks(BaseMachine machine)
        {
            var properties = machine.VirtualMachine != null ? machine.VirtualMachine.VirtualMachineProperties : null;
            var networks = new List<NetworkAdapter>();
            if (networks != null)
            {
                // Adapter properties are read at indexes 0, 1, 2 and so on until the first index
                // that is missing either a name or a MAC address. After a gap, any later indexes
                // are ignored.
                for (int i = 0; ; ++i)
                {
                    var networkName = PropertyHelper.GetProperty(properties, ReconfigurePropertyBag.FormNetworkInterfaceCardNameKey(i));
                    var macAddress = PropertyHelper.GetProperty(properties, ReconfigurePropertyBag.FormNetworkInterfaceCardMacAddressKey(i));

                    if (string.IsNullOrEmpty(networkName) || string.IsNullOrEmpty(macAddress))
                    {
                        break;
                    }

                    networks.Add(new NetworkAdapter { NetworkName = networkName, MacAddress = macAddress });
                }
            }

            machine.Networks = networks;
        }

        /// <summary>
        /// Determines whether this reconfigure request will result in a change of configuration or not.
        /// </summary>
        /// <param name="machine">The machine being reconfigured.  Cannot be null.</param>
        /// <param name="reconfigureRequest">The request.  Cannot be null.</param>
        /// <returns><c>true</c> if it will result in reconfiguration, <c>false</c> if no reconfiguration will result.</returns>
        private static bool HasReconfigureChanges(BaseMachine machine, ResourceRequest reconfigureRequest)
        {
            // first check CPU and memory, which are both required for a valid request object
            if (!(((machine.VirtualMachine.VMCPUs != reconfigureRequest.Cpu) || (machine.VirtualMachine.VMTotalMemoryMB != reconfigureRequest.Memory))))
            {
                // check storage volumes
                var currentStorageVolumes = (machine.Volumes == null) ? new List<StorageVolume>() : machine.Volumes.Select(v => v.ToEvteToStorageVolume()).ToList();
                // CPU and memory match at this point, so storage volumes are compared next. A null
                // list on either side counts as empty. CPU is nullable, so a null CPU count never
                // equals the requested value.
                var updatedStorageVolumes = reconfigureRequest.StorageVolumes ?? new Collection<StorageVolume>();

                // There will always be at least one, can not remove the boot disk
                if (currentStorageVolumes.Count != updatedStorageVolumes.Count)
                {
                    return true;
                }

                // Volumes are compared position by position on capacity and external id.
                // Reordering the same volumes therefore counts as a change.
                for (int i = 0; i < currentStorageVolumes.Count; ++i)
                {
                    if (!((currentStorageVolumes[i].CapacityInGB == updatedStorageVolumes[i].CapacityInGB)
                        && (string.Equals(currentStorageVolumes[i].ExternalId, updatedStorageVolumes[i].ExternalId))))
                    {
                        return true;
                    }
                }

                // check network adapters
                var currentNetworkAdapters = (machine.Networks == null) ? new List<NetworkAdapter>() : machine.Networks.ToList();
                var updatedNetworkAdapters = reconfigureRequest.NetworkAdapters ?? new Collection<NetworkAdapter>();
                if (currentNetworkAdapters.Count != updatedNetworkAdapters.Count)
                {
                    return true;
                }

                // Adapters are also compared position by position on network name and MAC address,
                // so a different order counts as a change.
                for (int i = 0; i < currentNetworkAdapters.Count; ++i)
                {
                    if (!((currentNetworkAdapters[i].NetworkName == updatedNetworkAdapters[i].NetworkName)
                        && (string.Equals(currentNetworkAdapters[i].MacAddress, updatedNetworkAdapters[i].MacAddress))))
                    {
                        return true;
                    }
                }

                return false;
            }

            // This is reached only when the CPU count or memory differs from the request.
            return true;
        }

        private static void DoMachineSnapshotOperation(BaseMachine machine, VMSnapshot snapshot, string snapshotOperation, IBusinessSession session)
        {
            Guid machineId = machine.VirtualMachine.VirtualMachineID;

            var arguments = new[] 
                { 
                    new WorkflowOperationArgument 
                    { 
                        Name = WorkflowOperationArgumentVirtualMachineID, 
                        Value = machineId.ToString() 
                    }, 
                    new WorkflowOperationArgument 
                    { 
                        Name = WorkflowOperationArgumentEvteToSnapshotID, 
                        Value = snapshot.ExternalSnapshotId.ToString(CultureInfo.CurrentCulture) 
                    },
                    new WorkflowOperationArgument 
                    { 
                        Name = WorkflowOperationArgumentSnapshotName, 
                        Value = snapshot.Name 
                    },
                    new WorkflowOperationArgument 
                    { 
                        Name = WorkflowOperationArgumentSnapshotID, 
                        Value = snapshot.Id.ToString(CultureInfo.CurrentCulture) 
                    }
                };

            // The created operation is not returned, so callers cannot poll snapshot apply or
            // delete by id.
            OperationHelpers.CreateWorkflowOperation(session.GetContext<ManagementModelEntities>(), snapshotOperation, arguments);
        }

        private static void ValidateCreateSnapshot(VirtualMachine machine, VMSnapshot snapshot)
        {
            Collection<VMSnapshot> children = machine.VMSnapshots;

            // Validation 1 - does another snapshot with the same name exist
            if (children != null && children.Any(s => s.Name == snapshot.Name))
            {
                throw new ServiceValidationException { ValidationErrors = new[] { ValidationMessages.NameAlreadyInUse } };
            }

            var maxSnapshotsConstraint = machine.VirtualMachineProperties.Where(vmtp => vmtp.PropertyName == "Snapshot.Policy.Limit").FirstOrDefault();

            int maxSnapshots = 1;

            if (maxSnapshotsConstraint != null)
            {
                // The limit defaults to 1 when the property is missing or cannot be parsed. For
                // example, with "3", a machine that already has 3 snapshots is refused a fourth.
                // With a limit of 0, every create is refused once the snapshot list is loaded.
                bool parsed = int.TryParse(maxSnapshotsConstraint.PropertyValue, out maxSnapshots);
                maxSnapshots = parsed ? maxSnapshots : 1;
            }

            // Validation 2 - have we exceeded the max allowed snapshots based on the blueprint
            if (children != null && children.Count() >= maxSnapshots)
            {
                throw new ServiceValidationException { ValidationErrors = new[] { ValidationMessages.SnapshotCreationFailedOverLimit } };
            }

            // Validation 3 - does the Datastore have enough room to perform the snapshot
            // First we have to mimic EvteTo's compatibility engine
            bool hasEnoughStorage = true;

            // If the machine's reservation is not enabled, the create is refused as out of
            // storage.
            if (machine.HostReservation.Enabled.GetValueOrDefault())
            {
                // Add up the storage availability on the datastores where our hard drives live...if they should live on different datastores
                Dictionary<string, long> quotaDictionary = new Dictionary<string, long>();

                // Disk capacities are summed per datastore name. For example, disks of 20 and 30
                // on the same datastore need 50 free there.
                foreach (var disk in machine.VMDiskHardware)
                {
                    if (!quotaDictionary.ContainsKey(disk.HostToStorage.Storage.StorageName))
                    {
                        quotaDictionary.Add(disk.HostToStorage.Storage.StorageName, 0);
                    }

                    quotaDictionary[disk.HostToStorage.Storage.StorageName] = quotaDictionary[disk.HostToStorage.Storage.StorageName] + disk.Capacity.Value;
                }

                foreach (var item in quotaDictionary)
                {
                    var listOfQuotas = machine.HostReservation.HostReservationToStorages.ToList();
                    var result = listOfQuotas.Find(hrs => hrs.HostToStorage.Storage.StorageName == item.Key);
                    var stats = result.HostReservationToStorageStats;

                    // A datastore passes only if the reservation's remaining quota and the
                    // datastore's free space each cover the summed capacity, and its
                    // reservation-storage link is enabled. A single failing datastore fails the
                    // whole check.
                    long availableStorage = result.MaxCapacity.Value - stats.StorageAllocated;
                    var datastoreAvailableSpace = result.HostToStorage.Storage.StorageFreeCapacityGB;

                    bool isEnabled = availableStorage >= item.Value && (datastoreAvailableSpace >= item.Value) && result.Enabled.GetValueOrDefault();

                    if (!isEnabled)
                    {
                        hasEnoughStorage = false;
                    }
                }
            }
            else
            {
                hasEnoughStorage = false;
            }

            if (!hasEnoughStorage)
            {
                throw new ServiceValidationException { ValidationErrors = new[] { ValidationMessages.SnapshotCreationFailedOutOfStorage } };
            }
        }

        private static IList<RequestProperty> UpdateCloudMachineProperties(AmazonCloudMachine cloudMachine, AmazonCloudMachine cloudMachineToPersist)
        {
            var updatedProperties = new List<RequestProperty>();

            // only update if there is a difference in the IP address
            var machine = cloudMachineToPersist.AmazonInstance;
            var ec2Machine = cloudMachine.AmazonInstance;
            // Elastic IPs are compared by id. When the address is removed, the property is sent
            // with a null value.
            var machineIpId = machine.ElasticIpAddress == null ? (int?)null : machine.ElasticIpAddress.Id;
            var ec2MachineIpId = ec2Machine.ElasticIpAddress == null ? (int?)null : ec2Machine.ElasticIpAddress.Id;
            if (machineIpId != ec2MachineIpId)
            {
                var ipv4Address = ec2MachineIpId.HasValue ? ec2Machine.ElasticIpAddress.Address : null;
                AddRequestProperty(updatedProperties, "amazon.elasticIpAddress.ipAddress", ipv4Address);
            }

            // only update if there is a difference in the list of load balancers (not including order of list)
            var machineLoadBalancers = cloudMachineToPersist.ElasticLoadBalancers ?? new List<ElasticLoadBalancer>();
            var ec2MachineLoadBalancers = cloudMachine.ElasticLoadBalancers ?? new List<ElasticLoadBalancer>();
            // Load balancers are compared as sets of ids, so order and duplicates are ignored. For
            // example, {1,2} and {2,1} produce no property. A change sends the names joined by
            // commas, such as "a,b".
            var machineLbIds = new HashSet<int>(machineLoadBalancers.Select(elb => elb.Id).Distinct());
            var ec2MachineLbIds = new HashSet<int>(ec2MachineLoadBalancers.Select(elb => elb.Id).Distinct());
            if (!machineLbIds.SetEquals(ec2MachineLbIds))
            {
                var lbNames = string.Join(",", ec2MachineLoadBalancers.Select(elb => elb.Name).Distinct().ToArray());
                AddRequestProperty(updatedProperties, "amazon.elasticLoadBalancer.names", lbNames);
            }

            // only update the volumes if there are changes (including order of list)
            var origVolumes = cloudMachineToPersist.Volumes ?? new List<GenericStorageVolume>();
            var volumes = cloudMachine.Volumes ?? new List<GenericStorageVolume>();
            if (!AreVolumesEqual(volumes, origVolumes))
            {
                // Once anything differs, every volume is re-sent, not just the changed ones. The
                // keys are __amazon.volumeAction0, __amazon.volumeAction1 and so on, in list
                // order.
                int actionCount = 0;
                foreach (var volume in volumes)
                {
                    WellaNor.AmazonWSModel.StorageVolume amazonVolume = volume.ToAmazonStorageVolume();
                    string serializedVolumeAction = SerializeUtils.SerializeEntity(amazonVolume);
                    var key = string.Format(CultureInfo.CurrentCulture, "{0}{1}", "__amazon.volumeAction", actionCount);
                    AddRequestProperty(updatedProperties, key, serializedVolumeAction);
                    actionCount++;
                }
            }
            
            return updatedProperties;
        }

        private static bool AreVolumesEqual(IEnumerable<GenericStorageVolume> volumes, IEnumerable<GenericStorageVolume> origVolumes)
        {
            // Volumes are equal only if they have the same set of ids and each matching pair has
            // equal fields. The order of the lists is not compared.
            var origVolumeIds = new HashSet<string>(origVolumes.Select(sv => sv.VolumeId).Distinct());
            var volumeIds = new HashSet<string>(volumes.Select(v => v.VolumeId).Distinct());
            if (!origVolumeIds.SetEquals(volumeIds))
            {
                return false;
            }

            foreach (var volume in volumes)
            {
                // This always finds a match because the id sets were just shown to be equal. With
                // duplicate ids, the first one is used.
                var oVolume = origVolumes.First(v => volume.VolumeId == v.VolumeId);
                // Owner is compared case-insensitively and the other text fields exactly. Null and
                // empty text count as equal.
                if (oVolume.ToBeAttached != volume.ToBeAttached
                    || oVolume.Size != volume.Size
                    || !AreVolumeStringFieldsEqual(oVolume.Name, volume.Name, false)
                    || !AreVolumeStringFieldsEqual(oVolume.Device, volume.Device, false)
                    || !AreVolumeStringFieldsEqual(oVolume.Description, volume.Description, false)
                    || !AreVolumeStringFieldsEqual(oVolume.Owner, volume.Owner, true)               
                    || oVolume.ToBeDeleted != volume.ToBeDeleted)
                {
                    return false;
                }
            }

            return true;
        }

        private static bool AreVolumeStringFieldsEqual(string value1, string value2, bool ignoreCase)
        {
            var cleanValue1 = value1 ?? string.Empty;
            var cleanValue2 = value2 ?? string.Empty;
            var stringComparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;

            return string.Equals(cleanValue1, cleanValue2, stringComparison);
        }

        private static void AddRequestProperty(List<RequestProperty> properties, string name, string value)
        {
            properties.Add(new RequestProperty { PropertyName = name, PropertyValue = value });
        }

        private static void AddCloudRequest(IBusinessSession session, VirtualMachine machine, IList<RequestProperty> properties)
        {
            // A ResourceConfigure request is recorded. PopulateAmazonMachine later treats any such
            // request as outstanding.
            var request = new Request
            {
                RequestUser = machine.Owner,
                ProvisioningGroup = machine.HostReservation.ProvisioningGroup,
                RequestDescription = string.Empty,
                RequestID = Guid.NewGuid(),
                VirtualMachine = machine,
                VirtualMachineTemplate = machine.VirtualMachineTemplate,
                RequestTypeID = (byte)RequestType.ReconfigureAmazonVM,
                RequestDate = DateTime.Now
            };
            request.RequestProperties = new Collection<RequestProperty>(properties);
            session.GetRepository<Request>().Add(request);
        }

        private static void UpdateMachineProperties(VirtualMachine machine, IEnumerable<EditableCustomProperty> originalEditableProperties, IEnumerable<EditableCustomProperty> updatedEditableProperties)
        {
            // get the ability to allow VDI from the change request
            // the change request always has the property
            bool vdiAttribute = updatedEditableProperties.Any(prop => string.Equals(prop.PropertyName, "VirtualMachine.VDI.Type", StringComparison.OrdinalIgnoreCase));
            // VDI is turned on if the property name is present in the updated list, whatever its
            // value, and turned off if the name is absent.
            if (vdiAttribute != machine.ConnectToVdi)
            {
                machine.ConnectToVdi = vdiAttribute;
            }

            // Get a list of names for all of the editable custom properties that were FORMERLY included.
            var originalEditablePropertyNames = originalEditableProperties == null ?
                new List<string>() :
                originalEditableProperties.Select(p => p.PropertyName);

            // Create a set of properties based on all the existing properties
            var properties = machine.VirtualMachineProperties.ToList();

            // Set the virtual machine of the custom properties. This is required for every property, not
            // just the first one.
            properties.ForEach(p => p.VirtualMachine = machine);

            // A custom property that is NOT present in the updated property list but whose name is present
            // in the list of original custom properties (the properties they were allowed to edit) should
            // be deleted.
            var propertiesToBeDeleted =
                properties.Where(op => originalEditablePropertyNames.Contains(op.PropertyName)
                    && !updatedEditableProperties.Any(np => np.PropertyName.Equals(op.PropertyName, StringComparison.OrdinalIgnoreCase)));

            foreach (var p in propertiesToBeDeleted)
            {
                // Clearing the back-reference is how a row is removed from this many-to-many
                // relationship. The deferred query is evaluated here, before the update loop below
                // changes anything.
                p.VirtualMachine = null;    // This is how to delete from a many-to-many relationship
            }

            // Update existing custom properties and create new ones.
            foreach (var newProperty in updatedEditableProperties)
            {
                // Names are matched case-insensitively and the first match wins. If duplicate rows
                // exist, only the first one is updated.
                var existing = properties.FirstOrDefault(op => op.PropertyName.Equals(newProperty.PropertyName, StringComparison.OrdinalIgnoreCase));
                if (existing == null)
                {
                    existing = new VirtualMachineProperty();
                    // An Id of 0 marks the row as new for the save.
                    existing.Id = 0;
                    machine.VirtualMachineProperties.Add(existing);
                }

                // The stored name takes the casing of the updated property.
                existing.PropertyName = newProperty.PropertyName;
                existing.PropertyValue = newProperty.PropertyValue;
                existing.IsRuntime = newProperty.IsRuntime.GetValueOrDefault();
                existing.IsHidden = newProperty.IsHidden;
                existing.IsEncrypted = newProperty.IsEncrypted.GetValueOrDefault();
                existing.VirtualMachine = machine;
            }
        }

        private BaseMachine GetMachineById(Guid machineId, IBusinessSession session)
        {
            var machine = session.GetRepository<VirtualMachine>().GetById(machineId);

            BaseMachine result = null;
            AmazonCloudMachine amazonMachine = null;

            // Cloud machines are fully populated with Amazon data. All other machines get volumes
            // and reconfigure networks instead.
            bool isAmazonMachine = machine.MachineType == (byte)MachineTypeT.Cloud;
            if (isAmazonMachine)
            {
                amazonMachine = new AmazonCloudMachine();
                result = amazonMachine;
            }
            else
            {
                result = new BaseMachine();
            }

            result.VirtualMachine = machine;

            if (amazonMachine != null)
            {
                this.PopulateAmazonMachine(amazonMachine, session, true);
            }
            else
            {
                this.StorageVolumeService.ExtractVolumesForMachine(result);
                LoadReconfigureNetworks(result);
            }

            return result;
        }

        private void PopulateAmazonMachine(AmazonCloudMachine amazonMachine, IBusinessSession session, bool fullyPopulate)
        {
            if (amazonMachine != null)
            {
                var machineId = amazonMachine.VirtualMachine.VirtualMachineID;
                var instance = session.GetRepository<Instance>().GetAll().Filter(i => i.VirtualMachineId == machineId).FirstOrDefault();
                amazonMachine.AmazonInstance = instance;
                // This flag is only ever set to true here, never cleared.
                if (amazonMachine.VirtualMachine.Requests.Any(r => r.RequestTypeID == (byte)RequestType.ReconfigureAmazonVM))
                {
                    amazonMachine.IsRequestOutstanding = true;
                }

                this.StorageVolumeService.ExtractVolumesForAmazonMachine(amazonMachine);

                // The bulk and destroy paths pass false, which skips the blueprint and reservation
                // lookups.
                if (fullyPopulate)
                {
                    var templateId = amazonMachine.VirtualMachine.VirtualMachineTemplate.VirtualMachineTemplateID;
                    var blueprint = session.GetRepository<AmazonVirtualMachineTemplate>().GetAll().Filter(abp => abp.VirtualMachineTemplateId == templateId).FirstOrDefault();
                    amazonMachine.AmazonBlueprint = blueprint;

                    var reservationId = amazonMachine.VirtualMachine.HostReservation.HostReservationID;
                    var reservation = session.GetRepository<AmazonHostReservation>().GetAll().Filter(ahr => ahr.HostReservationId == reservationId).FirstOrDefault();
                    amazonMachine.AmazonReservation = reservation;
                }
            }
        }

        private void UpdateBaseMachine(BaseMachine machine, BaseMachine machineToPersist, IEnumerable<EditableCustomProperty> machineCustomProperties, System.Security.Principal.IPrincipal user, bool canEditProperties, ManagementModelEntities managementContext, List<Action> workflowTasks, IBusinessSession session)
        {
            var identityToken = new IdentityToken { User = user.Identity.Name, ImpersonatingUser = string.Empty };

            // update notes on the virtual machine
            if (machineToPersist.VirtualMachine.Notes != machine.VirtualMachine.Notes)
            {
                machineToPersist.VirtualMachine.Notes = machine.VirtualMachine.Notes;
                // The lambdas capture the context and identity and run only after session.Save in
                // SaveMachine.
                workflowTasks.Add(() => OperationHelpers.TriggerUpdateMachineNotesRequest(managementContext, identityToken, machine.VirtualMachine.VirtualMachineID));
            }

            // update the owner of the machine
            var userRepo = session.GetRepository<User>();
            // An owner name that is not yet a User is created on the fly. An empty name creates
            // nothing and falls through to the OwnerDoesNotExist error.
            var ownerUsername = this.UserService.NormalizeUserName(machine.VirtualMachineExt.UserName);
            var owner = userRepo.GetAll().Filter(u => u.UserName == ownerUsername).FirstOrDefault();
            if (owner == null && !string.IsNullOrEmpty(ownerUsername))
            {
                owner = new User { UserName = ownerUsername };
                userRepo.Add(owner);
            }

            if (owner != null && string.Equals(owner.UserName, ownerUsername, StringComparison.OrdinalIgnoreCase))
            {
                // This comparison is case-sensitive. A change in letter case alone still reassigns
                // the owner and queues the owner-update workflow.
                if (ownerUsername != machineToPersist.VirtualMachineExt.UserName)
                {
                    machineToPersist.VirtualMachine.Owner = owner;
                    workflowTasks.Add(() => OperationHelpers.TriggerUpdateMachineOwnerRequest(managementContext, identityToken, machine.VirtualMachine.VirtualMachineID));
                    // Cloud machines also get an extra owner-update operation, which is queued to
                    // run after the save like the others.
                    if (machine.VirtualMachine.MachineType == (byte)MachineTypeT.Cloud)
                    {
                        var arguments = new[] 
                        { 
                            new WorkflowOperationArgument 
                            { 
                                Name = WorkflowOperationArgumentVirtualMachineID, 
                                Value = machine.VirtualMachine.VirtualMachineID.ToString() 
                            } 
                        };
                        workflowTasks.Add(() => OperationHelpers.CreateWorkflowOperation(managementContext, "AmazonEC2UpdateMachineOwner", arguments));                
                    }
                }
            }
            else 
            {
                throw new ServiceValidationException { ValidationErrors = new[] { string.Format(CultureInfo.CurrentCulture, ValidationMessages.OwnerDoesNotExist, machine.VirtualMachineExt.UserName) } };
            }

            // The cost profile is copied only when both sides have a physical machine.
            if (machine.PhysicalMachine != null && machineToPersist.PhysicalMachine != null)
            {
                machineToPersist.PhysicalMachine.CostProfile = machine.PhysicalMachine.CostProfile;
            }

            // Custom properties are updated only for users with group machine-management or
            // host-management rights; otherwise the edits are dropped without error.
            if (canEditProperties)
            {
                // it is not possible to have more than one custom property with the same name, but if the webservice
                // is bypassed it might end up with multiple rows with the same name.
                UpdateMachineProperties(machineToPersist.VirtualMachine, machine.EditableCustomProperties, machineCustomProperties);
            }
        }
    }
}
