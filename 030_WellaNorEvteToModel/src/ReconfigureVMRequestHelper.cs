/*
 * Creates, commits and removes reconfigure requests for a virtual machine. CreateRequest builds a
 * helper per call, whose CreateReconfigureRequest records the requested CPU, memory, storage and
 * network changes as request rows. It then reserves network and storage through NetworkOperation
 * and StorageOperation and creates a pending ReconfigureVM state operation linked to the request;
 * any failure is returned as a message, and an empty string means success.
 * CommitReconfigureOperation later looks up that request by id, audits it, commits or releases the
 * reserved resources, stamps the machine and deletes the request. The two context fields are set
 * only inside CreateReconfigureRequest, and every instance helper reads them, so those helpers
 * work only during that call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using WellaNor.Repository;
using WellaNor.Repository.Core;
using WellaNor.Repository.Tracking;
using MODEL = WellaNor.ManagementModel;
using RESOURCEREQUEST = WellaNor.EvteToModel.Common;
using System.Diagnostics.CodeAnalysis;
using WellaNor.Repository.TrackingModel;
using System.Reflection;
using System.Data.Services.Client;

namespace WellaNor.EvteToModel
{
    /// <summary>
    /// This class provides helper functions for creation of reconfigure operations.
    /// </summary>
    public class ReconfigureVMRequestHelper
    {
        #region Fields

        /// <summary>
        /// Name of the state operation definition: CreateReconfigureOperation looks it up by this
        /// name, and StateOperationExistsForMachine uses it to spot a reconfigure already recorded
        /// for a machine.
        /// </summary>
        private const string ReconfigureOperationName = "ReconfigureVM";
        
        /// <summary>
        /// Management model context, assigned at the start of CreateReconfigureRequest and replaced
        /// by a fresh one once storage validation passes; user logs, the state operation and MAC
        /// address lookups all go through whichever instance is current.
        /// </summary>
        private MODEL.ManagementModelEntities mgmtContext;
        /// <summary>
        /// Request-store context, set and later replaced alongside mgmtContext; Initialize,
        /// ProcessStorageActions and ProcessNetworkActions add request rows through it.
        /// </summary>
        private EvteToModelEntities evtetoContext;

        #endregion

        #region Public Methods

        /// <summary>
        /// Static entry point that creates a new helper for every call, so the context fields are
        /// never shared between two requests; the result is the error message, or an empty string
        /// on success.
        /// </summary>
        public static string CreateRequest(RESOURCEREQUEST.ResourceRequest resourceRequest)
        {
            ReconfigureVMRequestHelper helper = new ReconfigureVMRequestHelper();
            return helper.CreateReconfigureRequest(resourceRequest);
        }

        /// <summary>
        /// This function is used by callers to complete a reconfigure operation.
        /// </summary>
        /// <param name="evtetoContext"></param>
        /// <param name="requestId"></param>
        /// <param name="success"></param>
        public static void CommitReconfigureOperation(EvteToModelEntities evtetoContext, int requestId, bool success)
        {
            // Loads the request with its storage and network rows expanded, so the counts tested
            // below reflect the stored child rows.
            ReconfigureRequest request = evtetoContext.ReconfigureRequests
                                                .Expand(r => r.ReconfigureRequestStorages)
                                                .Expand(r => r.ReconfigureRequestNetworks)
                                                .Where(r => r.Id == requestId)
                                                .FirstOrDefault();

            // Resolves the machine through the state operation whose UniqueId was written onto the
            // request when it was created; passing null makes the lookup open its own management
            // context.
            MODEL.VirtualMachine machine = GetVMforStateOperation(null, request.StateOperationUniqueId.Value);
            Guid machineId = machine.VirtualMachineID;
            // No user is passed, so the audit reads the triggering user from the state operation;
            // the loaded machine serves as the fallback when the request's own VirtualMachine is
            // not filled in, and 1006 is the action code written here, against 1001 at creation.
            ReconfigureVMRequestHelper.AuditReconfigureRequest(request, machine, null, 1006);
            
            // CPU and memory changes are committed through StorageOperation too, so a request that
            // only raises memory from 2048 to 4096 MB with no storage rows still runs this commit.
            if ((request.ReconfigureRequestStorages != null && request.ReconfigureRequestStorages.Count > 0) ||
                (request.InitialCPU != request.RequestedCPU || request.InitialMemoryMB != request.RequestedMemoryMB))
            {
                StorageOperation storageOp = new StorageOperation(machineId, requestId, evtetoContext);
                storageOp.Commit(success);
            }
            
            // Network reservations are committed or released only when the request holds network
            // rows; requests without them skip NetworkOperation entirely.
            if (request.ReconfigureRequestNetworks != null && 
                request.ReconfigureRequestNetworks.Count > 0)
            {
                NetworkOperation networkOp = new NetworkOperation(machineId, requestId, evtetoContext);
                networkOp.Commit(success);
            }
            
            // The machine's update time is stamped and the request row deleted only after both
            // commits, which are given the request id.
            SetMachineUpdatedAt(null, machineId);
            DeleteRequest(evtetoContext, requestId);
        }

        /// <summary>
        /// This function is used to delete open requests for a virtual machine. This is needed when VPXD
        /// is used and a virtual machine is deleted in VCenter. Delete REST request will not be called
        /// by the provider.
        /// </summary>
        /// <param name="virtualMachineId"></param>
        public static void DeleteRequestsForVirtualMachine(Guid virtualMachineId)
        {
            // Opens its own context and marks every request whose EntityId equals the machine id;
            // Initialize sets EntityId to the machine id. One SaveChanges sends all deletions, and
            // with no matching rows the loop adds nothing.
            EvteToModelEntities evtetoContext = 
                ModelContextFactory.CreateModelContext<EvteToModelEntities>();
            List<ReconfigureRequest> openRequests = evtetoContext.ReconfigureRequests
                                                        .Where(r => r.EntityId == virtualMachineId).ToList();
            if (openRequests != null)
            {
                foreach (ReconfigureRequest request in openRequests)
                {
                    evtetoContext.DeleteObject(request);
                }
                evtetoContext.SaveChanges();
            }
        }

        /// <summary>
        /// Writes the reconfigure request information to the audit log.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="triggeringUser"></param>
        public static void AuditReconfigureRequest(ReconfigureRequest request, MODEL.VirtualMachine vm, 
            MODEL.User triggeringUser, int action)
        {
            // Stays empty unless the global audit switch below is on, yet is always passed to
            // WriteAction.
            List<AuditLogItemProperty> reconfigureAuditProperties = new List<AuditLogItemProperty>();
            string userName;

            // With a user given, its name is used directly; otherwise the state operation named by
            // request.StateOperationUniqueId is loaded with its TriggeringUser, so that id must
            // already be set, which holds only after CreateReconfigureOperation has run.
            if (triggeringUser != null)
            {
                userName = triggeringUser.UserName;
            }
            else
            {
                var mgmtContext = ModelContextFactory.CreateModelContext<MODEL.ManagementModelEntities>();
                
                var stateOp = mgmtContext.StateOperations
                    .Expand(m => m.TriggeringUser)
                    .Where(m => m.UniqueId == request.StateOperationUniqueId)
                    .FirstOrDefault();

                userName = stateOp.TriggeringUser.UserName;
            }

            // Prefers the request's machine navigation, which SetVirtualMachine fills on creation;
            // when the request was loaded without it, as by CommitReconfigureOperation's query,
            // the vm argument is used.
            MODEL.VirtualMachine virtualMachine = request.VirtualMachine;
            if (virtualMachine == null)
            {
                virtualMachine = vm;
            }

            // Global property "ReconfigureVM.AuditReconfigureProperties", defaulting to false;
            // only when it is true are request, storage and network properties expanded into audit
            // items.
            bool auditReconfigureProperties =
                GlobalPropertyHelper.GetValue<bool>("ReconfigureVM.AuditReconfigureProperties", false);

            if (auditReconfigureProperties)
            {
                // Adds every public property of the request, then of each storage and network row;
                // the row prefixes are formatted with the row index, so storage row 1 and storage
                // row 2 produce distinct property names. Both child collections must be non-null
                // here.
                ReconfigureVMRequestHelper.ConvertObjectToAudit(
                    reconfigureAuditProperties,
                    request,
                    EvteToModelStrings.ReconfigureRequestPrefix);

                for (int i = 0; i < request.ReconfigureRequestStorages.Count; i++)
                {
                    ReconfigureVMRequestHelper.ConvertObjectToAudit(
                        reconfigureAuditProperties,
                        request.ReconfigureRequestStorages[i],
                        String.Format(CultureInfo.InvariantCulture, EvteToModelStrings.ReconfigureStoragePrefix, i));
                }

                for (int i = 0; i < request.ReconfigureRequestNetworks.Count; i++)
                {
                    ReconfigureVMRequestHelper.ConvertObjectToAudit(
                        reconfigureAuditProperties,
                        request.ReconfigureRequestNetworks[i],
                        String.Format(CultureInfo.InvariantCulture, EvteToModelStrings.ReconfigureNetworkPrefix, i));
                }
            }

            // Writes one audit entry carrying the caller's action code, the request type name, the
            // user, the machine's id, name and string form, the state operation id and the
            // collected properties.
            RepoAuditing.WriteAction(action, request.GetType().Name, userName, virtualMachine.VirtualMachineID.ToString(), virtualMachine.VirtualMachineName, virtualMachine.ToString(),
                request.StateOperationUniqueId, reconfigureAuditProperties);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Builds a complete reconfigure request and returns an error message, or an empty string
        /// on success. Every exception is caught, logged and turned into the returned message; if a
        /// network reservation was taken before the failure, the reservation is released and the
        /// request row deleted after the catch blocks.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public string CreateReconfigureRequest(RESOURCEREQUEST.ResourceRequest resourceRequest)
        {
            // Starts empty; only the failure branches and catch blocks assign it, so an empty
            // result means every step completed.
            string errorMsg = String.Empty;
            MODEL.User user = null;
            ReconfigureRequest newRequest = null;
            // Holds the validated network reservation and its request id while later steps can
            // still fail; the cleanup after the catch blocks acts only while this is non-null.
            NetworkOperation reservedNetworkOp = null;
            int reservedRequestId = 0;

            try
            {
                // Each call gets new contexts, so nothing tracked by an earlier request leaks into
                // this one.
                evtetoContext = ModelContextFactory.CreateModelContext<EvteToModelEntities>();
                mgmtContext = ModelContextFactory.CreateModelContext<MODEL.ManagementModelEntities>();

                // Any ReconfigureVM state operation already recorded for the machine blocks a new
                // request, whatever its execution state.
                if (StateOperationExistsForMachine(resourceRequest.VirtualMachineId))
                {
                    // All changes will be saved together. Here we check to see if anything already exists for
                    // that machine.
                    errorMsg = "A reconfigure operation for this machine is already in progress.";
                }
                else
                {
                    // The requesting user is resolved up front because both the state operation
                    // and the user log entries need it.
                    user = mgmtContext.Users.Where(u => u.UserID == resourceRequest.RequestingUser).FirstOrDefault();

                    // The request is added to the context before it is filled, so the SaveChanges
                    // after Initialize inserts it along with the child rows linked to it.
                    newRequest = new ReconfigureRequest();
                    evtetoContext.AddToReconfigureRequests(newRequest);
                    
                    // Initialize:
                    SetVirtualMachine(mgmtContext, resourceRequest.VirtualMachineId, newRequest);
                    // SetVirtualMachine must run first because Initialize reads CPU, memory, disks
                    // and networks from request.VirtualMachine; the save that follows gives
                    // newRequest the store Id the operations below are built with.
                    this.Initialize(resourceRequest, newRequest);
                    // Save REST requests:
                    evtetoContext.SaveChanges();

                    // Allocate networks.
                    NetworkOperation networkOp = new NetworkOperation(resourceRequest.VirtualMachineId, 
                                                                                    newRequest.Id,
                                                                                    this.evtetoContext);
                    // Network validation failing needs no release step, since nothing has been
                    // reserved yet; the row is deleted and the message set.
                    if (!networkOp.Validate())
                    {
                        DeleteRequest(this.evtetoContext, newRequest.Id);
                        errorMsg = "Could not allocate the required network resources.";
                    }
                    else
                    {
                        // From here a network reservation exists, so an exception anywhere in the
                        // following steps leads the cleanup to call Commit(false) and delete the
                        // row with this id.
                        reservedNetworkOp = networkOp;
                        reservedRequestId = newRequest.Id;
                        StorageOperation storageOp = new StorageOperation(resourceRequest.VirtualMachineId, 
                                                                                        newRequest.Id, 
                                                                                        this.evtetoContext);
                        // The storage operation builds its list from the incoming resource
                        // request, not from the storage rows just saved.
                        storageOp.BuildStorageListFromResourceRequest(resourceRequest);
                        
                        if (!storageOp.Validate())
                        {
                            // On storage failure the network reservation is released first and
                            // reservedNetworkOp cleared, so the cleanup after the catch blocks
                            // does not release it a second time.
                            networkOp.Commit(false);
                            reservedNetworkOp = null;
                            DeleteRequest(this.evtetoContext, newRequest.Id);
                            errorMsg = "Could not allocate the storage or memory resources.";
                        }
                        else
                        {
                            // Fresh contexts are opened after validation, and the user is attached
                            // to the new management context so that linking it to the state
                            // operation refers to the existing row rather than adding a new one.
                            this.evtetoContext = ModelContextFactory.CreateModelContext<EvteToModelEntities>();
                            this.mgmtContext = ModelContextFactory.CreateModelContext<MODEL.ManagementModelEntities>();

                            this.mgmtContext.AttachTo("Users", user);

                            // Reloads the saved request with its network and storage rows
                            // expanded, then reattaches the machine from the new context; the
                            // summary text and approval decision are computed from this reloaded
                            // request.
                            newRequest = this.evtetoContext.ReconfigureRequests
                                                                .Expand(r => r.ReconfigureRequestNetworks)
                                                                .Expand(r => r.ReconfigureRequestStorages)
                                                                .Where(r => r.Id == newRequest.Id)
                                                                .FirstOrDefault();


                            SetVirtualMachine(mgmtContext, resourceRequest.VirtualMachineId, newRequest);

                            string summaryText = GenerateSummaryText(newRequest);
                            // The approval flag becomes the "ApprovalLimitReached" property of the
                            // state operation created next.
                            bool approvalLimitsReached = ApprovalRequired(newRequest);

                            MODEL.StateOperation operation = CreateReconfigureOperation(resourceRequest,
                                                                                        newRequest.VirtualMachine,
                                                                                        summaryText,
                                                                                        approvalLimitsReached,
                                                                                        user);
                            // Storing the operation's UniqueId on the request is what lets
                            // CommitReconfigureOperation and the audit find the operation later;
                            // clearing reservedNetworkOp here means a failure from this point on
                            // no longer releases the networks.
                            newRequest.StateOperationUniqueId = operation.UniqueId;
                            reservedNetworkOp = null;

                            this.evtetoContext.UpdateObject(newRequest);
                            this.evtetoContext.SaveChanges();

                            // Logs the request at Info level for the requester and, when
                            // different, for the machine owner.
                            WriteToUserLog(user.UserName,
                                            newRequest.VirtualMachine.Owner.UserName,
                                            newRequest.VirtualMachine.HostReservation.ProvisioningGroup,
                                            MODEL.UserLogSeverity.Info,
                                            String.Format(CultureInfo.InvariantCulture, "Machine {0}: Machine reconfigure requested - {1}",
                                                            newRequest.VirtualMachine.VirtualMachineName, summaryText));
                            
                            // Audits with the resolved user passed explicitly, so no state
                            // operation lookup is needed; 1001 is the action code used at
                            // creation.
                            ReconfigureVMRequestHelper.AuditReconfigureRequest(newRequest, null, user, 1001);
                        }
                    }
                }
            }
            catch (StorageOperation.StorageOperationException soe)
            {
                // Storage and network operation exceptions are logged at debug level, while any
                // other exception is logged as an exception; in every case its message becomes the
                // returned error.
                this.TempLogger(soe);
                Logs.WriteDebug(EvteToModelStrings.ReconfigureErrorCreatingRequest, soe);
                errorMsg = soe.Message;
            }
            catch (NetworkOperation.NetworkOperationException noe)
            {
                this.TempLogger(noe);
                Logs.WriteDebug(EvteToModelStrings.ReconfigureErrorCreatingRequest, noe);
                errorMsg = noe.Message;
            }
            catch (Exception ex)
            {
                // Catches everything else, including the InvalidOperationException from
                // SetVirtualMachine when the machine is not found.
                this.TempLogger(ex);
                Logs.WriteException(EvteToModelStrings.ReconfigureErrorCreatingRequest, ex);
                errorMsg = ex.Message;
            }

            // Release networks and remove the request row if creation failed after reservation.
            if (reservedNetworkOp != null)
            {
                // Cleanup uses a new context so it does not depend on the state of the field
                // contexts; its own exceptions are only logged, and errorMsg keeps the original
                // failure.
                try
                {
                    reservedNetworkOp.Commit(false);
                    DeleteRequest(ModelContextFactory.CreateModelContext<EvteToModelEntities>(), reservedRequestId);
                }
                catch (Exception ex)
                {
                    this.TempLogger(ex);
                    Logs.WriteException(EvteToModelStrings.ReconfigureErrorCreatingRequest, ex);
                }
            }

            // Send a Server Log if there are any errors.
            try
            {
                // A failure entry is written only when the user and the machine are both known,
                // for example after a validation failure; a failure before SetVirtualMachine
                // filled the machine writes nothing.
                if (!String.IsNullOrEmpty(errorMsg) && user != null && newRequest != null && newRequest.VirtualMachine != null)
                {
                    WriteToUserLog(user.UserName,
                                    newRequest.VirtualMachine.Owner.UserName,
                                    newRequest.VirtualMachine.HostReservation.ProvisioningGroup,
                                    MODEL.UserLogSeverity.Error,
                                    string.Format(CultureInfo.InvariantCulture,
                                        EvteToModelStrings.ReconfigureRequestFailed,
                                        newRequest.VirtualMachine.VirtualMachineName,
                                        errorMsg));
                }
            }
            catch (Exception ex)
            {
                this.TempLogger(ex);
                Logs.WriteException(EvteToModelStrings.ReconfigureErrorWritingToUserLog, ex);
            }

            // Callers treat an empty string as success and any other text as the reason the
            // request was not created.
            return errorMsg;
        }

        #region Utility Methods

        /// <summary>
        /// Returns false whenever the template does not require approval. Otherwise the first
        /// changed dimension decides, checked as memory, then CPU, then storage, and later ones are
        /// not examined: memory 2048 to 4096 with "__approval_memory" at 8192 gives false even if
        /// CPU also changed. A missing or non-numeric threshold gives true, and the threshold is
        /// compared with the requested total, not the increase, so requesting exactly 8192 gives
        /// true.
        /// </summary>
        private static bool ApprovalRequired(ReconfigureRequest request)
        {
            if (!request.VirtualMachine.VirtualMachineTemplate.RequiresApproval)
            {
                return false;
            }

            // First check to see if there is any difference in the memory.
            if (request.RequestedMemoryMB != request.InitialMemoryMB)
            {
                string approvalMemory =
                    PropertyHelpers.RetrievePropertyValueByName(
                        request.VirtualMachine.VirtualMachineTemplate.VirtualMachineTemplateProperties.Select(
                            vtp => (MODEL.CustomProperty)vtp),
                            "__approval_memory");

                // If there isn't a memory policy, we will always require approval.
                int memoryApprovalThreshold = 0;
                if (!Int32.TryParse(approvalMemory, out memoryApprovalThreshold))
                {
                    return true;
                }

                return (request.RequestedMemoryMB >= memoryApprovalThreshold);
            }

            // Then go for the CPU difference.
            if (request.RequestedCPU != request.InitialCPU)
            {
                string approvalCpu =
                    PropertyHelpers.RetrievePropertyValueByName(
                        request.VirtualMachine.VirtualMachineTemplate.VirtualMachineTemplateProperties.Select(
                            vtp => (MODEL.CustomProperty)vtp),
                            "__approval_cpu");


                // If there isn't a cpu policy, we will always require approval.
                int cpuApprovalThreshold = 0;
                if (!Int32.TryParse(approvalCpu, out cpuApprovalThreshold))
                {
                    return true;
                }

                return (request.RequestedCPU >= cpuApprovalThreshold);
            }

            // Finally go for any storage difference.
            if (request.ReconfigureRequestStorages.Count > 0)
            {
                string approvalDiskSize =
                    PropertyHelpers.RetrievePropertyValueByName(
                        request.VirtualMachine.VirtualMachineTemplate.VirtualMachineTemplateProperties.Select(
                            vtp => (MODEL.CustomProperty)vtp),
                            "__approval_disksize");

                // If there isn't a disk size policy, we will always require approval.
                long diskSizeApprovalThreshold = 0;
                if (!Int64.TryParse(approvalDiskSize, out diskSizeApprovalThreshold))
                {
                    return true;
                }

                long requestedTotalStorageGB = GetRequestedTotalStorageGB(request);

                return (requestedTotalStorageGB >= diskSizeApprovalThreshold);
            }

            return false;
        }

        /// <summary>
        /// Sums the current disk capacities, with a null capacity counted as zero, and adds the
        /// request's storage delta; disks of 40 and 60 with a delta of 20 give 120, which is
        /// compared with "__approval_disksize".
        /// </summary>
        private static long GetRequestedTotalStorageGB(ReconfigureRequest request)
        {
            long currentTotalStorage = 0;

            foreach (MODEL.VMDiskHardware disk in request.VirtualMachine.VMDiskHardware)
            {
                currentTotalStorage += disk.Capacity.GetValueOrDefault();
            }

            return currentTotalStorage + request.StorageCapacityDelta();
        }

        /// <summary>
        /// Returns null when no operation has that UniqueId or the operation has no machine; a null
        /// context argument makes it create its own.
        /// </summary>
        private static MODEL.VirtualMachine GetVMforStateOperation(MODEL.ManagementModelEntities ctx, Guid operationId)
        {
            if (ctx == null)
            {
                ctx = ModelContextFactory.CreateModelContext<MODEL.ManagementModelEntities>();
            }
            MODEL.StateOperation operation = ctx.StateOperations.Expand(op => op.VirtualMachine)
                                                                .Where(op => op.UniqueId == operationId)
                                                                .FirstOrDefault();
            if (operation == null || operation.VirtualMachine == null)
            {
                return null;
            }
            return operation.VirtualMachine;
        }

        /// <summary>
        /// Stamps RecUpdateTime with the current UTC time and saves; when no machine has that id,
        /// nothing is changed.
        /// </summary>
        private static void SetMachineUpdatedAt(MODEL.ManagementModelEntities ctx, Guid machineId)
        {
            if (ctx == null)
            {
                ctx = ModelContextFactory.CreateModelContext<MODEL.ManagementModelEntities>();
            }
            MODEL.VirtualMachine machine = ctx.VirtualMachines.Where(vm => vm.VirtualMachineID == machineId)
                                                        .FirstOrDefault();
            if (machine != null)
            {
                machine.RecUpdateTime = System.DateTime.UtcNow;
                ctx.UpdateObject(machine);
                ctx.SaveChanges();
            }
        }

        /// <summary>
        /// Sets the id first, then loads the machine with everything later steps read: properties,
        /// template and its properties, disks with their storage, networks, owner and provisioning
        /// group. A missing machine throws InvalidOperationException, which
        /// CreateReconfigureRequest turns into its returned message.
        /// </summary>
        private static void SetVirtualMachine(MODEL.ManagementModelEntities ctx, 
                                            Guid virtualMachineId, 
                                            ReconfigureRequest request)
        {
            request.VirtualMachineId = virtualMachineId;
            MODEL.VirtualMachine machine =
                ctx.VirtualMachines
                    .Expand(vm => vm.VirtualMachineProperties)
                    .Expand(vm => vm.VirtualMachineTemplate)
                    .Expand(vm => vm.VirtualMachineTemplate.VirtualMachineTemplateProperties)
                    .Expand(vm => vm.VMDiskHardware)
                    .Expand(vm => vm.VMDiskHardware.First().HostToStorage)
                    .Expand(vm => vm.VMDiskHardware.First().HostToStorage.Storage)
                    .Expand(vm => vm.VMToNetworks)
                    .Expand(vm => vm.Owner)
                    .Expand(vm => vm.HostReservation.ProvisioningGroup)
                    .Where(vm => vm.VirtualMachineID == virtualMachineId)
                    .FirstOrDefault();
            if (machine == null)
            {
                throw new InvalidOperationException("Virtual machine not found. Reconfigure operation could not be created.");
            }
            request.VirtualMachine = machine;
        }

        /// <summary>
        /// This function converts the properties of an object into an audit list of items.
        /// </summary>
        /// <param name="auditProperties"></param>
        /// <param name="obj"></param>
        private static void ConvertObjectToAudit(List<AuditLogItemProperty> auditProperties, object obj, string prefix)
        {
            // A null object adds nothing.
            if (obj == null) return;
            
            Type t = obj.GetType();

            // Every public instance property, inherited ones included, becomes an item named
            // prefix plus property name, with its ToString value or an empty string for null, and
            // is marked not encrypted.
            PropertyInfo[] propertyInfo = t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);

            object value;
            foreach (var info in propertyInfo)
            {
                value = info.GetValue(obj, null);
                auditProperties.Add(new AuditLogItemProperty()
                {
                    Name = (prefix + info.Name),
                    Value = value != null ? value.ToString() : string.Empty,
                    IsEncyrpted = false
                });
            }
        }

        /// <summary>
        /// Builds one line per change, formatted with the current culture: CPU, memory, each
        /// storage row by Operation (0 added, 1 deleted, 2 updated), a total storage line, then
        /// each network row by the same codes. A request with no changes yields an empty string.
        /// </summary>
        private static string GenerateSummaryText(ReconfigureRequest request)
        {
            string summaryText = String.Empty;
            StringBuilder sb = new StringBuilder();

            if (request.InitialCPU != request.RequestedCPU)
            {
                sb.Append(String.Format(CultureInfo.CurrentCulture, "CPU changed, it was [{0}] and [{1}] were requested. \r\n",
                                    request.InitialCPU, request.RequestedCPU));
            }
            if (request.InitialMemoryMB != request.RequestedMemoryMB)
            {
                sb.Append(String.Format(CultureInfo.CurrentCulture, "Memory changed, it was [{0}] MB and [{1}] MB was requested. \r\n",
                                    request.InitialMemoryMB, request.RequestedMemoryMB));
            }
            if (request.ReconfigureRequestStorages.Count > 0)
            {
                string disk;
                foreach (ReconfigureRequestStorage rs in request.ReconfigureRequestStorages)
                {
                    if (rs.Operation == 0)
                    {
                        sb.Append(String.Format(CultureInfo.CurrentCulture, "New volume added, [{0}] GB. \r\n", rs.RequestedDiskSize));
                    }
                    else
                    {
                        // first try the Label, then try the known Windows representations. There usually isn't a
                        // label from SCVMM or IIS.
                        disk = rs.Label;
                        // Deleted and updated rows are named by Label, falling back to DeviceID
                        // and DiskName joined by a space and trimmed, so a row with only a
                        // DiskName still gets a name without a leading space.
                        if (string.IsNullOrEmpty(disk))
                        {
                            disk = (rs.DeviceID + " " + rs.DiskName).Trim();
                        }

                        if (rs.Operation == 1)
                        {
                            sb.Append(String.Format(CultureInfo.CurrentCulture, "Volume '{0}' deleted, [{1}] GB. \r\n", disk, rs.OriginalDiskSize));
                        }
                        else if (rs.Operation == 2)
                        {
                            sb.Append(String.Format(CultureInfo.CurrentCulture,
                                "Volume '{0}' updated, [{1}] GB changed to [{2}] GB. \r\n", disk, rs.OriginalDiskSize, rs.RequestedDiskSize));
                        }
                    }
                }

                // Sum both sides to figure out the total difference.
                long originalVMStorage = request.VirtualMachine.VMTotalStorageGB ?? 0;
                // The request's storage delta, which can be negative when volumes are deleted.
                int storageDelta = request.StorageCapacityDelta();

                long newVMStorageTotal = 0;

                // Both branches come to originalVMStorage plus storageDelta: 100 GB with a delta
                // of -20 gives 80, and with 30 gives 130; a null VMTotalStorageGB counts as 0.
                if (storageDelta < 0)
                {
                    newVMStorageTotal = originalVMStorage - Math.Abs(storageDelta);
                }
                else
                {
                    newVMStorageTotal = originalVMStorage + storageDelta;
                }

                sb.Append(String.Format(CultureInfo.CurrentCulture, EvteToModelStrings.SummaryTextTotalSizeChangeText, originalVMStorage, newVMStorageTotal));
            }
            // Network codes match those of storage: 1 deleted, 2 changed to another network name,
            // 0 added; any other code adds no line.
            if (request.ReconfigureRequestNetworks.Count > 0)
            {
                foreach (ReconfigureRequestNetwork rn in request.ReconfigureRequestNetworks)
                {
                    if (rn.Operation == 1)
                    {
                        sb.Append(String.Format(CultureInfo.CurrentCulture, "Network deleted, [{0}]. \r\n", rn.OriginalNetworkName));
                    }
                    else if (rn.Operation == 2)
                    {
                        sb.Append(String.Format(CultureInfo.CurrentCulture, "Network updated, [{0}] changed to [{1}]. \r\n",
                            rn.OriginalNetworkName, rn.RequestedNetworkName));
                    }
                    else if (rn.Operation == 0)
                    {
                        sb.Append(String.Format(CultureInfo.CurrentCulture, "Network added, [{0}]. \r\n", rn.RequestedNetworkName));
                    }
                }
            }

            summaryText = sb.ToString();

            return summaryText;
        }

        /// <summary>
        /// Delete reconfigure request and close the unit (transaction, in this case).
        /// </summary>
        private static void DeleteRequest(EvteToModelEntities evtetoContext, int requestId)
        {
            // A request that is already gone is tolerated; SaveChanges is still called, so other
            // pending changes on the same context are sent as well.
            ReconfigureRequest request = evtetoContext.ReconfigureRequests
                                    .Where(r => r.Id == requestId)
                                    .FirstOrDefault();

            if (request != null)
            {
                evtetoContext.DeleteObject(request);
            }
            evtetoContext.SaveChanges();
        }
        
        #endregion
        #endregion

        #region Reconfigure Helper Methods
        
        /// <summary>
        /// Initialize this ReconfigureVMRequestHelper object.
        /// </summary>
        /// <param name="resourceRequest"></param>
        private void Initialize(RESOURCEREQUEST.ResourceRequest baseRequest, ReconfigureRequest request)
        {
            // EntityId holds the machine id, which is what DeleteRequestsForVirtualMachine filters
            // on.
            request.EntityId = baseRequest.VirtualMachineId;
            
            // A null CPU count becomes 0, while the memory value goes through its string form and
            // is parsed with invariant culture, so it must print as a whole number in Int32 range.
            request.InitialCPU = request.VirtualMachine.VMCPUs ?? 0;
            request.InitialMemoryMB =
                Int32.Parse(request.VirtualMachine.VMTotalMemoryMB.ToString(), CultureInfo.InvariantCulture);

            request.RequestedCPU = baseRequest.Cpu;
            request.RequestedMemoryMB = baseRequest.Memory;

            // Storage rows are produced only when the request lists at least one volume, so a null
            // or empty list also records no removals of existing disks.
            if (baseRequest.StorageVolumes != null && baseRequest.StorageVolumes.Count > 0)
            {
                ProcessStorageActions(request, baseRequest.StorageVolumes.ToList(),
                    request.VirtualMachine.VMDiskHardware.ToList());
            }

            // Likewise, an empty adapter list records no network changes at all.
            if (baseRequest.NetworkAdapters != null && baseRequest.NetworkAdapters.Count > 0)
            {
                ProcessNetworkActions(request, baseRequest.NetworkAdapters.ToList(),
                    request.VirtualMachine.VMToNetworks.ToList());
            }
        }

        /// <summary>
        /// Process Storage volume add/remove/modify operations.
        /// </summary>
        /// <param name="storages"></param>
        /// <param name="disks"></param>
        private void ProcessStorageActions(ReconfigureRequest request,
                                                List<RESOURCEREQUEST.StorageVolume> storages,
                                                List<MODEL.VMDiskHardware> disks )
        {
            ReconfigureRequestStorage storage = null;
            ReconfigureRequestStorageProperty rs = null;

            // First create the newly added volumes.
            foreach (RESOURCEREQUEST.StorageVolume sv in storages.Where(sv => sv.ExternalId == null))
            {
                storage = new ReconfigureRequestStorage()
                                    {   ReconfigureRequest = request,
                                        Operation = 0, //storageAdded
                                        DriveLetter = sv.Label,
                                        OriginalDiskSize = sv.CapacityInGB,
                                        RequestedDiskSize = sv.CapacityInGB,
                                        StorageName = sv.StoragePath,
                                        StorageAllocationPolicyName = sv.StoragePolicy
                                    };

                // Each row is registered with the context, added to the parent collection and
                // linked, so the object graph and the data service both carry the relationship
                // when it is saved; the same three steps are used for every row below.
                evtetoContext.AddToReconfigureRequestStorages(storage);
                request.ReconfigureRequestStorages.Add(storage);
                evtetoContext.AddLink(request, r=> r.ReconfigureRequestStorages, storage);

                if (sv.CustomProperties != null)
                {
                    foreach (RESOURCEREQUEST.RequestCustomProperty p in sv.CustomProperties)
                    {
                        rs = new ReconfigureRequestStorageProperty()
                        {
                            PropertyName = p.PropertyName,
                            PropertyValue = p.PropertyValue,
                            IsEncrypted = p.IsEncrypted,
                            IsHidden = p.IsHidden,
                            IsRuntime = p.IsRuntime
                        };
                        evtetoContext.AddToReconfigureRequestStorageProperties(rs);
                        storage.ReconfigureRequestStorageProperties.Add(rs);
                        evtetoContext.AddLink<ReconfigureRequestStorage>(
                            storage, 
                            sa => sa.ReconfigureRequestStorageProperties, 
                            rs);
                    }
                }
            }

            // Then check for removals and handle additions.
            // We assume that the only way to modify an existing disk is to increase its capacity. This
            // is another limitation in the name of simplicity.
            foreach (MODEL.VMDiskHardware disk in disks)
            {
                // Find the existing disks that match the current one.
                
                List<RESOURCEREQUEST.StorageVolume> volumes = storages.Where(sv => sv.ExternalId != null).ToList();

                if (volumes != null && volumes.Count > 0)
                {
                    // A disk is matched by ExternalDiskID; a disk that is absent from the request
                    // becomes an Operation 1 row with RequestedDiskSize 0 and its label read from
                    // the machine properties by disk index.
                    RESOURCEREQUEST.StorageVolume matchingVolume = volumes.Where(sv => sv.ExternalId == disk.ExternalDiskID).FirstOrDefault();

                    if (matchingVolume == null)
                    {
                        // Looks like the volume was removed. Add a REST entry for it and
                        // set the RequestedDiskSize's zero.

                        int diskIndex = StorageOperation.GetDiskIndex(request.VirtualMachine.VirtualMachineProperties, disk.ExternalDiskID);

                        string diskLabel = MODEL.PropertyHelper.GetProperty(
                            request.VirtualMachine.VirtualMachineProperties,
                            MODEL.ReconfigurePropertyBag.FormDiskLabelKey(diskIndex));

                        storage = new ReconfigureRequestStorage()
                        {
                                                ReconfigureRequest = request,
                                                DeviceID = disk.DeviceID,
                                                DiskName = disk.DiskName,
                                                ExternalDiskId = disk.ExternalDiskID,
                                                Label = diskLabel,
                                                Operation = 1, //storageDeleted
                                                OriginalDiskSize = (int)disk.Capacity.GetValueOrDefault(),
                                                RequestedDiskSize = 0
                                            };

                        evtetoContext.AddToReconfigureRequestStorages(storage);
                        request.ReconfigureRequestStorages.Add(storage);
                        evtetoContext.AddLink(request, r=> r.ReconfigureRequestStorages, storage);
                    }
                    else
                    {
                        // Only growth is recorded: 40 GB asked as 60 gives an Operation 2 row with
                        // 40 and 60, while an equal or smaller size, or a disk with no capacity,
                        // gives no row.
                        if (matchingVolume.CapacityInGB > disk.Capacity)
                        {
                            storage = new ReconfigureRequestStorage()
                                                        {
                                                            ReconfigureRequest = request,
                                                            DeviceID = disk.DeviceID,
                                                            DiskName = disk.DiskName,
                                                            ExternalDiskId = disk.ExternalDiskID,
                                                            Operation = 2, //storageExpanded
                                                            OriginalDiskSize = (int)disk.Capacity.Value,
                                                            RequestedDiskSize = matchingVolume.CapacityInGB,
                                                            Label = matchingVolume.Label
                                                        };

                            evtetoContext.AddToReconfigureRequestStorages(storage);
                            request.ReconfigureRequestStorages.Add(storage);
                            evtetoContext.AddLink(request, r => r.ReconfigureRequestStorages, storage);
                        }
                    }
                }
            }
            // shrinking an existing volume currently isn't supported.
        }

        private void ProcessNetworkActions(ReconfigureRequest request,
                                                List<RESOURCEREQUEST.NetworkAdapter> requestedNetworks,
                                                List<MODEL.VMToNetwork> originalAdapters)
        {
            // Adapters carrying a MAC address describe existing networks and those without one are
            // new; only the first kind is compared against the machine's current adapters.
            List<RESOURCEREQUEST.NetworkAdapter> existingNetworks =
                requestedNetworks.Where(na => na.MacAddress != null).ToList();

            // First, let us handle the existing networks that are changed or removed.
            if (existingNetworks != null && existingNetworks.Count > 0)
            {
                // For each current adapter, the MAC is read from the machine property named by its
                // NetworkOrder, so order 0 reads "VirtualMachine.Network0.MacAddress", and HostNic
                // is loaded on demand because its network name and id are needed below.
                foreach (MODEL.VMToNetwork vmToNet in originalAdapters)
                {
                    ReconfigureRequestNetwork networkRequest = null;
                    string macAddressPropertyName = "VirtualMachine.Network" + vmToNet.NetworkOrder + ".MacAddress";
                    MODEL.VirtualMachineProperty macAddressProperty =
                        mgmtContext.VirtualMachineProperties
                            .Where(vmp => vmp.VirtualMachine.VirtualMachineID == request.VirtualMachine.VirtualMachineID
                                                && vmp.PropertyName == macAddressPropertyName)
                            .FirstOrDefault();

                    if (vmToNet.HostNic == null)
                    {
                        mgmtContext.LoadProperty(vmToNet, "HostNic");
                    }

                    // No adapter with that MAC means the network is removed (Operation 1); a
                    // different network name means it is changed (Operation 2); the same name adds
                    // no row.
                    RESOURCEREQUEST.NetworkAdapter newNetwork = existingNetworks
                        .Where(na => na.MacAddress == macAddressProperty.PropertyValue).FirstOrDefault();

                    if (newNetwork == null)
                    {
                        // looks like the network was removed for this VM:
                        networkRequest =
                            new ReconfigureRequestNetwork()
                            {
                                ReconfigureRequest = request,
                                Operation = 1,
                                OriginalNetworkName = vmToNet.HostNic.NetworkName,
                                OriginalNetworkUniqueId = vmToNet.HostNic.HostNicUniqueID,
                                RequestedNetworkName = String.Empty
                            };
                    }
                    else if (newNetwork.NetworkName != vmToNet.HostNic.NetworkName)
                    {
                        // network field was modified:
                        networkRequest =
                            new ReconfigureRequestNetwork()
                            {
                                ReconfigureRequest = request,
                                Operation = 2,
                                OriginalNetworkName = vmToNet.HostNic.NetworkName,
                                OriginalNetworkUniqueId = vmToNet.HostNic.HostNicUniqueID,
                                RequestedNetworkName = newNetwork.NetworkName
                            };
                    }

                    if (networkRequest != null)
                    {
                        evtetoContext.AddToReconfigureRequestNetworks(networkRequest);
                        request.ReconfigureRequestNetworks.Add(networkRequest);
                        evtetoContext.AddLink(request, r => r.ReconfigureRequestNetworks, networkRequest);
                    }
                }
            }

            // Then handle the newly added adapters.
            List<RESOURCEREQUEST.NetworkAdapter> newNetworkAdapters =
                requestedNetworks.Where(na => na.MacAddress == null).ToList();

            ReconfigureRequestNetworkProperty rnp = null;

            // Each new adapter becomes an Operation 0 row whose original name equals the requested
            // name and whose original unique id is empty, followed by its custom properties linked
            // the same way as storage properties.
            foreach (RESOURCEREQUEST.NetworkAdapter newNetwork in newNetworkAdapters)
            {
                ReconfigureRequestNetwork networkRequest = null;

                networkRequest =
                    new ReconfigureRequestNetwork()
                    {   ReconfigureRequest = request,
                        Operation = 0,
                        OriginalNetworkName = newNetwork.NetworkName,
                        OriginalNetworkUniqueId = String.Empty,
                        RequestedNetworkName = newNetwork.NetworkName
                    };

                evtetoContext.AddToReconfigureRequestNetworks(networkRequest);
                request.ReconfigureRequestNetworks.Add(networkRequest);
                evtetoContext.AddLink(request, r=> r.ReconfigureRequestNetworks, networkRequest);

                if (newNetwork.CustomProperties != null)
                {
                    foreach (RESOURCEREQUEST.RequestCustomProperty p in newNetwork.CustomProperties)
                    {
                        rnp = new ReconfigureRequestNetworkProperty()
                        {
                            PropertyName = p.PropertyName,
                            PropertyValue = p.PropertyValue,
                            IsEncrypted = p.IsEncrypted,
                            IsHidden = p.IsHidden,
                            IsRuntime = p.IsRuntime
                        };
                        evtetoContext.AddToReconfigureRequestNetworkProperties(rnp);
                        networkRequest.ReconfigureRequestNetworkProperties.Add(rnp);
                        evtetoContext.AddLink(
                            networkRequest,
                            sa => sa.ReconfigureRequestNetworkProperties,
                            rnp);
                    }
                }

            }
        }
        #endregion Reconfigure Helper Methods

        #region Operation Support Functions

        /// <summary>
        /// Builds a pending state operation in the current management context, which must be the
        /// one the user and machine were attached to after validation. The definition comes by
        /// ReconfigureOperationName and the initial state is "ReconfigureVM.Pending". It gets a new
        /// Guid, the requested schedule and the summary, and the machine's CurrentTask is set to
        /// "Reconfigure.Pending". Reason, forced shutdown, the approval flag and the execution
        /// selector are stored as properties, and one SaveChanges persists everything.
        /// </summary>
        private MODEL.StateOperation CreateReconfigureOperation(RESOURCEREQUEST.ResourceRequest request,
            MODEL.VirtualMachine machine, string summaryText, bool approvalLimitsReached, MODEL.User triggeringUser)
        {
            MODEL.StateOperationDefinition def = MODEL.StateOperationDefinition.Get(mgmtContext,
                                                        ReconfigureOperationName, false);

            MODEL.StateOperationExecutionState initialState = MODEL.StateOperationExecutionState.Get(mgmtContext,
                                               "ReconfigureVM.Pending");

            MODEL.StateOperation newOperation = new MODEL.StateOperation()
            {
                TriggeringUser = triggeringUser,
                StateOperationExecutionState = initialState,
                CreatedDatetime = System.DateTime.UtcNow,
                StateOperationDefinition = def,
                UniqueId = System.Guid.NewGuid(),
                ScheduleDatetime = request.Schedule,
                SummaryText = summaryText
            };

            mgmtContext.AddToStateOperations(newOperation);
            // Links are set explicitly in addition to the object initializer so the data service
            // records each relationship when the new operation is saved.
            mgmtContext.SetLink(newOperation, o => o.StateOperationExecutionState, initialState);
            mgmtContext.SetLink(newOperation, o => o.TriggeringUser, triggeringUser);
            mgmtContext.SetLink(newOperation, o => o.StateOperationDefinition, def);
            

            machine.CurrentTask = "Reconfigure.Pending";
            mgmtContext.UpdateObject(machine);
            mgmtContext.SetLink(newOperation, s => s.VirtualMachine, machine);

            newOperation.AddProperty(mgmtContext, "RequestReason", request.Reason, true, true, false);
            newOperation.AddProperty(mgmtContext, "IsForceShutdown", request.ForceShutdown, true, true, false);
            newOperation.AddProperty(mgmtContext, "ApprovalLimitReached", approvalLimitsReached, true, true, false);
            newOperation.AddProperty(mgmtContext, "ExecutionSelector", request.ExecutionType, true, true, false);

            mgmtContext.SaveChanges();
            return newOperation;
        }

        #endregion

        #region Logging

        /// <summary>
        /// Always writes to the requesting user's log and also to the owner's when they differ, so
        /// an administrator reconfiguring another user's machine produces two entries.
        /// </summary>
        private void WriteToUserLog(string triggeringUserName, string ownerUserName,
                                        MODEL.ProvisioningGroup group,
                                        MODEL.UserLogSeverity severity, string errorText)
        {
            if (triggeringUserName != ownerUserName)
            {
                MODEL.LogUserLogsHelpers.WriteToUserLog(this.mgmtContext, ownerUserName, group, severity, errorText);
            }
            MODEL.LogUserLogsHelpers.WriteToUserLog(this.mgmtContext, triggeringUserName, group, severity, errorText);
        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object)")]
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object,System.Object)")]
        private void TempLogger(Exception ex)
        {
        }

        #endregion
        /// <summary>
        /// Check to see if the state operation exists for a particular machine.
        /// </summary>
        /// <param name="machineId"></param>
        /// <returns>True if a state operation exists, false otherwise.</returns>
        private bool StateOperationExistsForMachine(Guid machineId)
        {
            // True when any ReconfigureVM state operation is recorded for the machine; it reads
            // mgmtContext, so it can run only after CreateReconfigureRequest has set that field.
            return (this.mgmtContext.StateOperations
                .Where(op => op.VirtualMachine.VirtualMachineID == machineId
                && op.StateOperationDefinition.Name == ReconfigureOperationName)
                .FirstOrDefault() != null);
        }

    }
}
