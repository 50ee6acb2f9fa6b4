using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Security.Principal;
using WellaNor.AmazonWSModel;
using WellaNor.EvteToModel.Common;
using WellaNor.Web.Common.Models;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// MachineService provides machine related services to the user and page controllers.
    /// </summary>
    public interface IMachineService
    {
        /// <summary>
        /// Gets machines the user has access to that are not expired.
        /// </summary>
        /// <returns>List of machines that are not expired.</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This method perfrom a Great deal of work, so a function is more appropriate")]
        IServerBackedCollection<VirtualMachine> GetUserMachines();
        /// <summary>
        /// Gets machines expiring into the future in the given number of days.
        /// </summary>
        /// <param name="daysUntilExpiration">The number of days until the machines expire.</param>
        /// <returns>List of machines that expire in the given number of days.</returns>
        IServerBackedCollection<VirtualMachine> GetUserExpiringMachines(int daysUntilExpiration);
        /// <summary>
        /// Gets the total number of machines the user has running or stopped.  Excludes decommissioned machines.
        /// </summary>
        /// <returns>Number of machines.</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This method perfrom a Great deal of work, so a function is more appropriate")]
        int GetTotalMachinesCount();
        /// <summary>
        /// Counts for the named user instead of the current user, as the overload with no arguments
        /// does.
        /// </summary>
        int GetTotalMachinesCount(string user);
        /// <summary>
        /// Gets a count of machines that are expiring in the future in a number of days.
        /// </summary>
        /// <param name="daysUntilExpiration">The number of days until the machines expire.</param>
        /// <returns>Number of machines that expire in the given number of days.</returns>
        int GetExpiringMachinesCount(int daysUntilExpiration);
        /// <summary>
        /// Determines if the user has access to create and modify virtual machines.
        /// </summary>
        /// <returns>True if the user can use virtual machines.</returns>
        bool CanUserManageVirtualMachines();
        /// <summary>
        /// Gets a count of the machines that are currently running.
        /// </summary>
        /// <returns>Number of running machines.</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This method perfrom a Great deal of work, so a function is more appropriate")]
        int GetRunningMachinesCount();
        /// <summary>
        /// Gets a count of the machines that are currently stopped.
        /// </summary>
        /// <returns>Number of stopped machines.</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This method perfrom a Great deal of work, so a function is more appropriate")]
        int GetStoppedMachinesCount();
        /// <summary>
        /// Gets a dictionary of information about machines expiring into the future.
        /// </summary>
        /// <param name="daysUntilExpiration">The number of days until the machines expire.</param>
        /// <returns>Dictionary of information about machines.</returns>
        IDictionary<DateTime, int> GetExpiringMachinesInfo(int daysUntilExpiration);
        /// <summary>
        /// Gets a dictionary of information about machines that are destroy eligible.
        /// </summary>
        /// <param name="daysUntilDestruction">The number of days until the machines are destroyed.</param>
        /// <returns>Dictionary of information about machines.</returns>
        IDictionary<DateTime, int> GetDestroyingMachineInfo(int daysUntilDestruction);
        /// <summary>
        /// Gets a single base machine by id.
        /// </summary>
        /// <param name="machineId">The machine id.</param>
        /// <returns>Single base machine.</returns>
        BaseMachine GetMachineById(Guid machineId);
        /// <summary>
        /// Gets a collection of base machines by id.
        /// </summary>
        /// <param name="machineIds">The machine ids.</param>
        /// <returns>Collection of base machines.</returns>
        IEnumerable<BaseMachine> GetMachinesForBulkAction(IEnumerable<Guid> machineIds);
        /// <summary>
        /// Saves a machine plus its custom and dynamic properties.
        /// </summary>
        /// <param name="machine">The machine to save.</param>
        /// <param name="machineCustomProperties">The machine's custom properties to save.</param>
        /// <param name="hardwareCustomProperties">The machine's custom hardware properties to save.</param>
        /// <param name="user">The user saving the machine.</param>
        void SaveMachine(BaseMachine machine, IEnumerable<EditableCustomProperty> machineCustomProperties, IEnumerable<EditableCustomProperty> hardwareCustomProperties, IPrincipal user);
        /// <summary>
        /// Gets a resource request for reconfiguring a virtual machine.  If the machine is not a virtual machine,
        /// null is returned.
        /// </summary>
        /// <param name="machine">The machine to reconfigure.</param>
        /// <returns>A resource request for reconfiguring a virtual machine or null.</returns>
        ResourceRequest GetReconfigureRequest(BaseMachine machine);
        /// <summary>
        /// Reconfigures a virtual machine with the given resource request right now.
        /// </summary>
        /// <param name="machine">The machine to reconfigure.</param>
        /// <param name="reconfigureRequest">The resource request to use for reconfiguration.</param>
        void ReconfigureMachine(BaseMachine machine, ResourceRequest reconfigureRequest);
        /// <summary>
        /// Reconfigures a virtual machine with the given resource request.
        /// </summary>
        /// <param name="machine">The machine to reconfigure.</param>
        /// <param name="scheduledDate">When to reconfigure the machine or null to reconfigure right now.</param>
        void ExecuteReconfigureMachine(BaseMachine machine, DateTime? scheduledDate);
        /// <summary>
        /// Cancels scheduled virtual machine reconfiguration
        /// </summary>
        /// <param name="machine">The machine to cancel the reconfiguration operation.</param>
        void CancelReconfigureMachine(BaseMachine machine);
        /// <summary>
        /// Gets the list of networks available for virtual machine reconfiguration.
        /// </summary>
        /// <param name="machine">Virtual machine.</param>
        /// <returns>List of network names.</returns>
        IEnumerable<string> GetAvailableReconfigureNetworkNames(BaseMachine machine);
        /// <summary>
        /// Gets the expiration reminder for the machine.
        /// </summary>
        /// <param name="machine">Virtual machine.</param>
        /// <returns>Expiration reminder string.</returns>
        string GetExpirationReminder(VirtualMachine machine);
        /// <summary>
        /// Returns the certificate as a string.
        /// </summary>
        string ExportCertificate(VirtualMachine machine);
        /// <summary>
        /// Changes the lease date for a machine.
        /// </summary>
        /// <param name="machineId">The machine id.</param>
        /// <param name="newExpiration">The new lease date or null.</param>
        void ChangeLease(Guid machineId, DateTime? newExpiration);
        /// <summary>
        /// Raises the named workflow event on every listed machine; data is passed along with the
        /// event.
        /// </summary>
        void DoMachineWorkflowEvent(IEnumerable<Guid> machineIds, string eventName, object data);
        /// <summary>
        /// Runs the named operation on every listed machine.
        /// </summary>
        void DoMachineOperation(IEnumerable<Guid> machineIds, string operationName);
        /// <summary>
        /// eventName is the event raised for each machine being destroyed; deleteVolumes also
        /// removes attached storage.
        /// </summary>
        void DestroyMachines(IEnumerable<BaseMachine> machines, string eventName, bool deleteVolumes);
        /// <summary>
        /// Gets the list of available Elastic IP adresses for a given amazon machine. Available Elastic IP
        /// Addresses are Addresses that have not been assigned to a machine and are currently in the same region
        /// as the given amazon machine.
        /// </summary>
        /// <param name="amazonMachine">The arguments used to determine the availiable Elastic IP Addresses.</param>
        /// <returns>The list of available Elastic IP Addresses.</returns>
        IEnumerable<ElasticIpAddress> GetAvailableElasticIPAddresses(AmazonCloudMachine amazonMachine);
        /// <summary>
        /// Returns a load balancer based on the given ID
        /// </summary>
        /// <param name="loadBalancerId">The ID of the load balancer to find.</param>
        /// <returns>The ElasticLoadBalancer object for the given ID.</returns>
        ElasticLoadBalancer GetLoadBalancerById(int loadBalancerId);
        /// <summary>
        /// Returns the state of a given amazon instance ID
        /// </summary>
        /// <param name="instanceId">ID of the Amazon instance to get the state of.</param>
        /// <returns>The state of the Amazon instance.</returns>
        ElasticLoadBalancerInstanceState GetLoadBalancerInstanceStateForAmazonInstance(int instanceId);

        /// <summary>
        /// Lists the device names available for storage volumes.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This method perfrom a Great deal of work, so a function is more appropriate")]
        IEnumerable<string> GetStorageVolumeDevices();
        /// <summary>
        /// Loads the machine together with its snapshots, so snapshot members do not need a
        /// separate query.
        /// </summary>
        BaseMachine GetMachineWithSnapshots(Guid machineId);
        /// <summary>
        /// Check this before ApplyMachineSnapshot or DeleteMachineSnapshot so that two snapshot
        /// operations do not overlap.
        /// </summary>
        bool IsSnapshotOperationInProgress(BaseMachine machine);
        /// <summary>
        /// Check this before RequestConsoleTicket so that two ticket requests do not overlap.
        /// </summary>
        bool IsConsoleTicketRequestOperationInProgress(BaseMachine machine);
        /// <summary>
        /// Returns an operation id to poll with GetConsoleTicketRequestStatus; null means no
        /// operation was started.
        /// </summary>
        int? RequestConsoleTicket(VirtualMachine machine);
        void ApplyMachineSnapshot(BaseMachine machine, VMSnapshot snapshot);
        void DeleteMachineSnapshot(BaseMachine machine, VMSnapshot snapshot);
        /// <summary>
        /// Returns an operation id to pass to GetCreateMachineSnapshotStatus; null means no
        /// operation was started.
        /// </summary>
        int? CreateMachineSnapshot(VMSnapshot snapshot);
        /// <summary>
        /// Needs the same snapshot object together with the operation id returned by
        /// CreateMachineSnapshot.
        /// </summary>
        CreationStatus GetCreateMachineSnapshotStatus(VMSnapshot snapshot, int operationId);
        /// <summary>
        /// Polls until the status leaves InProgress.
        /// </summary>
        CreationStatus GetConsoleTicketRequestStatus(int operationId);
    }
}
