using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Principal;
using System.Web;
using System.Xml.Serialization;
using WellaNor.Common.Utils;
using WellaNor.ManagementModel;
using WellaNor.ManagementModel.Common.Shim;
using WellaNor.ManagementModel.Shim;
using WellaNor.Repository.SecurityModel;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Repositories;
using WellaNor.Web.Common.Utilities;
using VrmApprovalConfiguration = WellaNor.VMPS.Model.VrmApprovalConfiguration;
using Request = WellaNor.ManagementModel.Request;
using WellaNor.Web.Common.Resources;
using WellaNor.AmazonWSModel;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// This class provides methods for performing Machine Request tasks.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "This is by design, the RequestService manipulates machines.")]
    public class RequestService : IRequestService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RequestService"/> class.
        /// </summary>
        /// <param name="sessionFactory">The session factory.</param>
        /// <param name="userService">The user service.</param>
        /// <param name="propertyService">The property group service.</param>
        /// <param name="blueprintService">The blueprint service.</param>
        /// <param name="storageVolumeService">The storage volume service</param>
        public RequestService(IBusinessSessionFactory sessionFactory, IUserService userService, IEditableCustomPropertyService propertyService, IBlueprintService blueprintService, IStorageVolumeService storageVolumeService)
        {
            SessionFactory = sessionFactory;
            UserService = userService;
            EditableCustomPropertyService = propertyService;
            BlueprintService = blueprintService;
            StorageVolumeService = storageVolumeService;
        }

        /// <summary>
        /// Gets or sets the session factory.
        /// </summary>
        /// <value>The session factory.</value>
        protected IBusinessSessionFactory SessionFactory { get; set; }

        /// <summary>
        /// Gets or sets the user service.
        /// </summary>
        /// <value>The user service.</value>
        protected IUserService UserService { get; set; }

        /// <summary>
        /// Gets or sets the property group service.
        /// </summary>
        /// <value>The editable custom property service.</value>
        protected IEditableCustomPropertyService EditableCustomPropertyService { get; set; }

        /// <summary>
        /// Gets or sets the blueprint service.
        /// </summary>
        /// <value>The blueprint service.</value>
        protected IBlueprintService BlueprintService { get; set; }

        /// <summary>
        /// Gets or sets the storage volume service
        /// </summary>
        protected IStorageVolumeService StorageVolumeService { get; set; }

        /// <summary>
        /// Gets the list of user's pending requests
        /// </summary>
        /// <returns>A set of requests that the current user has submitted that are in a pending state.</returns>
        public virtual IServerBackedCollection<Request> GetUserPendingRequests()
        {
            // The query filters only by request type, keeping machine and lease-extension
            // requests. The session is created with the EnumerateRequests permission.
            var session = SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new[] { PermissionUtility.EnumerateRequests }));
            return session.GetRepository<Request>()
                .GetAll()
                .Expand(r => r.VirtualMachine)
                .Expand(r => r.VirtualMachine.VirtualMachineTemplate)
                .Filter(r => r.RequestTypeID == (int)RequestTypeT.CreateVM || r.RequestTypeID == (int)RequestTypeT.ExtendLease);
        }

        /// <summary>
        /// Returns a collection of approval instance items associated with the current user that are in a pending state.
        /// </summary>
        /// <returns>Returns a collection of pending approval instance items.</returns>
        public virtual IServerBackedCollection<ApprovalInstanceItem> GetUserPendingApprovals()
        {
            var session = SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new[] { PermissionUtility.EnumerateRequests }));
            return session.GetRepository<ApprovalInstanceItem>()
                .GetAll()
                .Expand(aii => aii.ProvisioningGroup)
                .Expand(aii => aii.ApprovalInstance.StateOperation.VirtualMachine.VirtualMachineExt)
                .Expand(aii => aii.ApprovalInstance.StateOperation.VirtualMachine.VirtualMachineTemplate)
                .Expand(aii => aii.ApprovalInstance.StateOperation.StateOperationProperties)
                .Expand(aii => aii.ApprovalInstance.ApprovalInstanceItems)
                .Expand(aii => aii.ApprovalInstance.ApprovalDefinition)
                .Filter(aii => aii.ApprovalState == (int)ApprovalState.Pending);
        }

        /// <summary>
        /// Retrieves the total count of pending user requests based on the current user's permissions
        /// </summary>
        /// <returns>Returns the request count.</returns>
        public virtual int GetUserPendingRequestsCount()
        {
            IServerBackedCollection<Request> pendingRequests;
            int pendingRequestCount;
            // Both counts depend on HttpContext.Current, so this works only inside a web request.
            // Without the EnumerateRequests role no query is made.
            if (HttpContext.Current.User.IsInRole(PermissionUtility.EnumerateRequests))
            {
                pendingRequests = GetUserPendingRequests();
                // TotalCount is read only after RefreshCount fetches it from the server.
                pendingRequests.RefreshCount();
                pendingRequestCount = pendingRequests.TotalCount;

                IServerBackedCollection<ApprovalInstanceItem> pendingApprovalItems = GetUserPendingApprovals();
                pendingApprovalItems.RefreshCount();
                int pendingApprovalsCount = pendingApprovalItems.TotalCount;

                // Requests and approval items are summed; for example, 3 pending requests and 2
                // pending approval items give 5.
                return pendingRequestCount + pendingApprovalsCount;
            }
            return 0; // Count was not calculated because the user has no permissions.
        }

        /// <summary>
        /// Gets a pending request by id.
        /// </summary>
        /// <param name="requestId">The request id</param>
        /// <returns>Request.</returns>
        public Request GetPendingRequestById(Guid requestId)
        {
            var session = SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new[] { PermissionUtility.EnumerateRequests }));
            return session.GetRepository<Request>().GetById(requestId);
        }

        /// <summary>
        /// Gets the approval properties for a request.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>a list of properties associated with this request's approval</returns>
        public virtual IList<RequestProperty> GetPendingRequestApprovalProperties(Request request)
        {
            var approvalProperties = new List<RequestProperty>();

            // The request must have VirtualMachine and its template loaded. Without an approval
            // policy the result is an empty list.
            var approvalPolicy = request.VirtualMachine.VirtualMachineTemplate.ApprovalPolicy;
            if (approvalPolicy != null)
            {
                var session = SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new[] { PermissionUtility.EnumerateRequests }));
                var provisioningGroups = session.GetRepository<ProvisioningGroup>()
                    .GetAll()
                    .Expand(pg => pg.ProvisioningGroupProperties)
                    .Filter(pg => pg.GroupType == (int)ProvisioningGroupType.Approval)
                    .ToList();

                // Get the xml stored in the Approval Policy.  The VrmGroup node contains a comma separated list of the Provisioning Group IDs
                //   associated with this approval policy.  We retrieve each guid in this list and get all the properties set in the associated
                //   Provisioning Groups.
                var vrmGroups = new Guid[0];
                var serializer = new XmlSerializer(typeof(VrmApprovalConfiguration));
                var vrmApprovalConfiguration = new VrmApprovalConfiguration();
                using (var reader = new StringReader(approvalPolicy.XmlConfiguration))
                {
                    vrmApprovalConfiguration = serializer.Deserialize(reader) as VrmApprovalConfiguration;
                }

                // A policy with no VrmGroup node yields no group ids and so no approval
                // properties.
                vrmGroups = vrmApprovalConfiguration.VrmGroup ?? new Guid[0];

                var approvalPropertyNames = new List<string>();
                foreach (var approvalGroupGuid in vrmGroups)
                {
                    // First throws if a group id in the policy has no matching approval group in
                    // the list loaded above. Every id in VrmGroup must refer to an existing
                    // approval-type group.
                    var group = provisioningGroups.Where(pg => pg.GroupID == approvalGroupGuid).First();
                    if (group.ProvisioningGroupProperties.Any())
                    {
                        approvalPropertyNames.AddRange(group.ProvisioningGroupProperties.Select(property => property.PropertyName));
                    }
                }

                // Filter request properties that are not in the hidden namespace
                if (request.RequestProperties != null)
                {
                    // Names beginning with "__" are excluded, and approval names match
                    // case-insensitively. A request property "__Notes" is never returned, and
                    // "cpu.count" matches an approval name "Cpu.Count".
                    approvalProperties.AddRange(request.RequestProperties.Where(rp => !rp.PropertyName.StartsWith("__", StringComparison.OrdinalIgnoreCase) &&
                                                                                      approvalPropertyNames.Contains(rp.PropertyName, StringComparer.OrdinalIgnoreCase)));
                }
            }
            return approvalProperties;
        }

        /// <summary>
        /// Gets a pending approval by id.
        /// </summary>
        /// <param name="id">The approval id</param>
        /// <returns>Approval.</returns>
        public ApprovalInstanceItem GetPendingApprovalById(int id)
        {
            var session = SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new[] { PermissionUtility.EnumerateRequests }));
            return session.GetRepository<ApprovalInstanceItem>().GetById(id);
        }

        /// <summary>
        /// Determines whether a request is pending owner approval.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>true if the machine request belongs to the owner approval group; otherwise false</returns>
        public virtual bool IsPendingOwnerApproval(Request request)
        {
            if (request.RequestTypeID == (int)RequestTypeT.CreateVM)
            {
                // Only machine requests can be pending owner approval. The request's
                // ProvisioningGroup must be loaded.
                return request.ProvisioningGroup.GroupID.Equals(ProvisioningGroup.OwnerApprovalGroupGuid);
            }

            return false;
        }

        /// <summary>
        /// Approve or reject a reconfigure request
        /// </summary>
        /// <param name="approvalId">The approval id.</param>
        /// <param name="approve">Whether to approve the request.</param>
        public virtual void ApproveOrRejectReconfigureRequest(int approvalId, bool approve)
        {
            var session = SessionFactory.CreateSession();
            var ctx = session.GetContext<ManagementModelEntities>();

            try
            {
                var user = HttpContext.Current.User.Identity.Name;
                var approvalItem = session.GetRepository<ApprovalInstanceItem>()
                                    .GetAll()
                                    .Filter(aii => aii.Id == approvalId)
                                    .Filter(aii => aii.ApprovalState == (int)ApprovalState.Pending)
                                    .FirstOrDefault();

                // An id that does not exist or is no longer pending changes nothing. SaveChanges
                // still runs.
                if (approvalItem != null)
                {
                    if (approve)
                        ApprovalsHelper.ApproveItem(ctx, approvalItem, null, user);
                    else
                        ApprovalsHelper.RejectItem(ctx, approvalItem, null, user);
                }

                ctx.SaveChanges();
            }
            catch (Exception ex)
            {
                // Any failure, including one from SaveChanges, reaches the caller only as its
                // message inside a validation error.
                throw new ServiceValidationException { ValidationErrors = new[] { ex.Message } };
            }
        }

        /// <summary>
        /// Gets the list of user's reclamation requests
        /// </summary>
        /// <returns>A set of requests that the current user has submitted that are in a pending state of reclamation.</returns>
        public virtual IServerBackedCollection<ReclamationRequest> GetUserReclamationRequests()
        {
            var session = SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new[] { PermissionUtility.EnumerateRequests }));
            return session.GetRepository<ReclamationRequest>()
                .GetAll()
                .Expand(r => r.VirtualMachine)
                .Expand(r => r.VirtualMachine.VirtualMachineTemplate);
        }

        /// <summary>
        /// Gets a reclamation request by id.
        /// </summary>
        /// <param name="requestId">The request id</param>
        /// <returns>Request.</returns>
        public virtual ReclamationRequest GetReclamationRequestById(Guid requestId)
        {
            var session = SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new[] { PermissionUtility.EnumerateRequests }));
            return session.GetRepository<ReclamationRequest>().GetById(requestId);
        }

        /// <summary>
        /// Approves a reclamation request.
        /// </summary>
        /// <param name="requestId">The request id.</param>
        public virtual void ApproveReclamationRequest(Guid requestId)
        {
            var session = SessionFactory.CreateSession();
            var ctx = session.GetContext<ManagementModelEntities>();
            // The event name "Approve" is passed as is, with no extra data.
            DoReclamationRequestEvent(ctx, requestId, "Approve", null);
        }

        /// <summary>
        /// Rejects the reclamation request.
        /// </summary>
        /// <param name="requestId">The request id.</param>
        /// <param name="reason">The reason.</param>
        public virtual void RejectReclamationRequest(Guid requestId, String reason)
        {
            var session = SessionFactory.CreateSession();
            var ctx = session.GetContext<ManagementModelEntities>();
            // The reject reason travels as the event data.
            DoReclamationRequestEvent(ctx, requestId, "Reject", reason);
        }

        /// <summary>
        /// Retrieves the total count of pending user reclamation requests based on the current user's permissions
        /// </summary>
        /// <returns>Returns the request count.</returns>
        public virtual int GetUserReclamationRequestsCount()
        {
            if (HttpContext.Current.User.IsInRole(PermissionUtility.EnumerateRequests))
            {
                var pendingRequests = GetUserReclamationRequests();
                pendingRequests.RefreshCount();
                return pendingRequests.TotalCount;
            }
            return 0; // Count was not calculated because the user has no permissions.
        }

        /// <summary>
        /// Creates a new machine request based on the provided blueprint
        /// </summary>
        /// <param name="blueprint">The blueprint to request a machine from.</param>
        /// <param name="user">The requesting user.</param>
        /// <param name="isPartOfAppService">Whether the request is part of an application service.</param>
        /// <returns>Returns a Machine Request object</returns>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "Ignore this")]
        public virtual MachineRequest CreateMachineRequest(Blueprint blueprint, IPrincipal user, bool isPartOfAppService = false)
        {
            // validates the host reservations and the PS Workflow for Machine Requests
            if(blueprint.TemplateMachineTypeT != MachineTypeT.MultiMachine)
            {
                // Multi-machine blueprints skip the reservation and workflow check.
                this.ValidateCanMakeNewMachineRequest(blueprint);
            }

            var userMachines = this.BlueprintService.GetExistingUserMachinesFromBlueprint(blueprint, user);
            var availableMachineCount = this.BlueprintService.GetAvailableMachineCountForAllUsers(blueprint);
            // A null list from the blueprint service counts as zero existing machines.
            var userMachinesCount = userMachines == null ? 0 : userMachines.Count();

            // Create a new request
            var machineRequest = blueprint.TemplateMachineTypeT == MachineTypeT.Cloud
                                     ? this.CreateAmazonMachineRequest(blueprint)
                                     : new MachineRequest();
            machineRequest.Blueprint = blueprint;
            machineRequest.User = user;
            machineRequest.AssignToUser = user.Identity.Name;
            machineRequest.NumberOfUserMachinesFromBlueprint = userMachinesCount;
            machineRequest.AvailableMachineCountForAllUsers = availableMachineCount;
            machineRequest.IsPartOfAppService = isPartOfAppService;
            // Volumes are extracted before the count checks, so they are already on the request
            // even when a check below throws.
            this.StorageVolumeService.ExtractVolumesForNewRequest(machineRequest);
            // A null count means no overall limit. 0 or less means the blueprint has no machines
            // left for any user.
            if (availableMachineCount != null && availableMachineCount < 1)
            {
                // throw error! we want to stop creating a new request because the blueprint request
                // count has been exceeded for all users
                throw new ServiceValidationException
                {
                    ValidationErrors =
                        new[]
                            {
                                string.Format(
                                    CultureInfo.CurrentCulture,
                                    ValidationMessages.VMRequestCountExceededForBlueprint,
                                    blueprint.Template.VirtualMachineTemplateName)
                            }
                };
            }

            // Application-service requests skip the per-user cap. A null maximum means no per-user
            // limit; anything below 1 means the user has none left.
            if (!isPartOfAppService && machineRequest.MaxNumberOfMachinesFromBlueprintForUser != null && machineRequest.MaxNumberOfMachinesFromBlueprintForUser < 1)
            {
                // throw error! we want to stop creating a new request because the blueprint request
                // count has been exceeded for the logged in user
                throw new ServiceValidationException
                {
                    ValidationErrors =
                        new[]
                            {
                                string.Format(
                                    CultureInfo.CurrentCulture,
                                    ValidationMessages.VMRequestCountExceeded,
                                    userMachinesCount,
                                    blueprint.Template.MaxVMsPerUser)
                            }
                };
            }

            return machineRequest;
        }

        /// <summary>
        /// Gets a list of locations to where the machine could be provisioned.
        /// </summary>
        /// <param name="request">The machine request.</param>
        /// <returns>A list of locations based on availability zones or host reservations.</returns>
        public virtual IEnumerable<string> GetMachineRequestLocations(MachineRequest request)
        {
            var awsRequest = request as AmazonMachineRequest;
            var locations = awsRequest != null ? this.GetAmazonRequestLocations(awsRequest) : this.GetNonAmazonMachineRequestLocations(request);
            // All locations are sorted with the default string comparer. The non-Amazon list
            // arrives sorted already, and the Amazon set does not.
            return locations.OrderBy(l => l);
        }

        /// <summary>
        /// Gets a list of all available instance types for an Amazon machine request.
        /// </summary>
        /// <param name="request">The machine request.</param>
        /// <returns>A list of instance types derived from the request's available amazon reservations</returns>
        public virtual IEnumerable<InstanceTypeView> GetAmazonRequestInstanceTypes(AmazonMachineRequest request)
        {
            if (request != null)
            {
                var template = request.AmazonTemplate;
                // Instance types are ordered by Id. A null request gives null, not an empty list.
                return template.InstanceTypes.OrderBy(it => it.Id).Select(it => new InstanceTypeView(it)).ToList();
            }
            return null;
        }

        /// <summary>
        /// Gets a list of all available security groups for an Amazon machine request.
        /// </summary>
        /// <param name="request">The machine request.</param>
        /// <returns>A list of security groups derived from the request's available amazon reservations; it honors both 
        /// request's provision options and security groups.</returns>
        public virtual IEnumerable<SecurityGroup> GetAmazonRequestSecurityGroups(AmazonMachineRequest request)
        {
            if (request != null && request.AmazonReservations != null)
            {
                IEnumerable<AmazonHostReservation> validReservations = null;
                // amazon reservations have got to honor the specified security groups in the machine request
                if (request.SecurityGroups != null)
                {
                    var securityGroups = request.SecurityGroups.Select(sg => sg.Name).ToList();
                    // the amazon reservation needs to contain the list of all specified security groups to be valid
                    validReservations = request.AmazonReservations.Where(
                            ahr => ahr.SecurityGroups.Select(sg => sg.Name).Intersect(securityGroups).Count() == securityGroups.Count);
                }
                else
                {
                    validReservations = request.AmazonReservations;
                }

                // Only Subnet and NonVpc modes yield security groups. Every other mode returns
                // null.
                if (request.ProvisionInto == ProvisionInto.Subnet)
                {
                    return GetAmazonRequestSecurityGroupsForSubnet(request, validReservations);
                }

                if (request.ProvisionInto == ProvisionInto.NonVpc)
                {
                    return GetAmazonRequestSecurityGroupsForNonVpc(request, validReservations);
                }
            }
            return null;
        }

        /// <summary>
        /// Gets a list of all available subnets for an Amazon machine request.
        /// </summary>
        /// <param name="request">The machine request.</param>
        /// <returns>A list of subnets derived from the request's availble amazon reservations.</returns>
        public virtual IEnumerable<Subnet> GetAmazonRequestSubnets(AmazonMachineRequest request)
        {
            if (request != null && request.AmazonReservations != null)
            {
                // Subnets shared by several reservations appear once, with the first kept by Id,
                // sorted by VPC id and then subnet id. The query is deferred and runs each time
                // the result is enumerated.
                return request.AmazonReservations.SelectMany(ahr => ahr.Subnets)
                    .GroupBy(s => s.Id)
                    .Select(g => g.First())
                    .OrderBy(sn => sn.VirtualPrivateCloud.AmazonVpcId)
                    .ThenBy(sn => sn.AmazonSubnetId);
            }
            return null;
        }

        /// <summary>
        /// Submits a machine request.
        /// </summary>
        /// <param name="machineRequest">The request associated with the user's machine.</param>
        /// <param name="runtimeProperties">Run-time properties - These are properties collected from the user from the new request page</param>
        /// <param name="newRequestCustomProperties">The new request custom properties.</param>
        public virtual void SubmitMachineRequest(
            MachineRequest machineRequest,
            IEnumerable<EditableCustomProperty> runtimeProperties,
            IEnumerable<EditableCustomProperty> newRequestCustomProperties)
        {
            var template = machineRequest.VirtualMachineTemplate;
            // Throws ServiceValidationException before anything is built or saved if the assignee
            // cannot be normalised, is outside the other-user group, or the template is not
            // visible.
            string normalizedAssignToUser = NormalizeAndValidateUser(machineRequest.AssignToUser, template);
            machineRequest.AssignToUser = normalizedAssignToUser;
            machineRequest.RequestComments = machineRequest.Reason;
            // Properties are built after AssignToUser is normalised and before the request is
            // added to the session.
            machineRequest.RequestProperties = this.ConstructMachineProperties(machineRequest, runtimeProperties, newRequestCustomProperties);
            // The requester is always the signed-in user, while AssignToUser may name someone
            // else.
            machineRequest.RequestUser = new User { UserName = HttpContext.Current.User.Identity.Name };

            var session = this.SessionFactory.CreateSession();
            var repository = session.GetRepository<MachineRequest>();
            repository.Add(machineRequest);
            session.Save();
        }

        /// <summary>
        /// Constructs the list of machine properties.
        /// </summary>
        /// <param name="machineRequest">The machine request.</param>
        /// <param name="runtimeProperties">The runtime properties.</param>
        /// <param name="newRequestProperties">The new request custom properties.</param>
        /// <returns>The request properties for the machine request.</returns>
        public Collection<RequestProperty> ConstructMachineProperties(MachineRequest machineRequest, IEnumerable<EditableCustomProperty> runtimeProperties, IEnumerable<EditableCustomProperty> newRequestProperties)
        {
            var requestProperties = new List<RequestProperty>();
            var awsRequest = machineRequest as AmazonMachineRequest;
            if (awsRequest != null)
            {
                // Without an instance type an Amazon request gets no CPU, memory or disk entries.
                var instanceType = awsRequest.InstanceTypeView;
                if (instanceType != null)
                {
                    requestProperties.Add(CreateNameValue("VirtualMachine.Cpu.Count", instanceType.VirtualCores));
                    requestProperties.Add(CreateNameValue("VirtualMachine.Memory.Size", instanceType.MemoryMB));
                    requestProperties.Add(CreateNameValue("VirtualMachine.Disk0.Size", instanceType.StorageGB));
                }
            }
            else
            {
                // Unset sizes are recorded as 0 rather than left out.
                requestProperties.Add(CreateNameValue("VirtualMachine.Cpu.Count", machineRequest.Cpus.GetValueOrDefault()));
                requestProperties.Add(CreateNameValue("VirtualMachine.Memory.Size", machineRequest.Memory.GetValueOrDefault()));
                requestProperties.Add(CreateNameValue("VirtualMachine.Disk0.Size", machineRequest.Storage.GetValueOrDefault()));
            }
            requestProperties.Add(CreateNameValue("VirtualMachine.LeaseDays", machineRequest.LeaseDays.GetValueOrDefault()));
            // The "__" prefix keeps this note out of the approval property list.
            requestProperties.Add(CreateNameValue("__Notes", machineRequest.Description));

            // Locations
            var location = machineRequest.Location;
            // A location entry is added only when a location was chosen.
            if (!string.IsNullOrEmpty(location))
            {
                requestProperties.Add(CreateNameValue("Vrm.DataCenter.Location", location));
            }

            // Blueprint run-time properties (encrypt them if they are marked as encrypted)
            if (runtimeProperties != null)
            {
                foreach (var property in runtimeProperties)
                {
                    if (property.IsEncrypted.GetValueOrDefault())
                    {
                        // This overwrites PropertyValue on the caller's own object. Passing the
                        // same collection through again would scramble an already scrambled value.
                        property.PropertyValue = EditableCustomPropertyService.ScramblePropertyValue(string.Empty, property.PropertyValue);
                    }

                    requestProperties.Add(CreateNameValue(property));
                }
            }

            // New Request Custom Properties
            if (newRequestProperties != null)
            {
                // Entries are appended without removing duplicate names, so a property named like
                // one of the fixed entries above appears twice.
                foreach (var property in newRequestProperties)
                {
                    requestProperties.Add(CreateNameValue(property));
                }
            }

            if (awsRequest != null)
            {
                var amazonProperties = ConstructAmazonMachineRequestProperties(awsRequest);
                requestProperties.AddRange(amazonProperties);
            }

            // Volume entries are written only when the request supports multiple storage volumes.
            if (machineRequest.IsMultiStorageSupported)
            {
                var volumeProperties = ConstructVolumeProperties(machineRequest);
                requestProperties.AddRange(volumeProperties);
            }

            return new Collection<RequestProperty>(requestProperties);
        }

        /// <summary>
        /// Submits the application service request.
        /// </summary>
        /// <param name="templateId">The template id.</param>
        /// <param name="groupId">The group id.</param>
        /// <param name="appServiceProperties">The Application Service properties.</param>
        /// <param name="numMachinesToRequest">The number machines to request.</param>
        /// <param name="normalizedName">The owner, normalized based on the domain format.</param>
        /// <param name="identityToken">The identity token.</param>
        /// <param name="reason">The reason.</param>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists", Justification = "The List<T> type is a bottleneck in the platform.")]
        public virtual void SubmitAppServiceRequest(Guid templateId, Guid groupId, List<WellaNor.ManagementModel.Common.Shim.NameValue> appServiceProperties, int numMachinesToRequest, string normalizedName, IdentityToken identityToken, string reason)
        {
            var session = this.SessionFactory.CreateSession();
            var context = session.GetContext<ManagementModelEntities>();

            // The token's user is passed as the requester, and normalizedName as the owner.
            OperationHelpers.SubmitVirtualMachineRequests(context, templateId, groupId, identityToken.User, normalizedName, reason, numMachinesToRequest, appServiceProperties);
        }

        /// <summary>
        /// Submits a lease extension request.
        /// </summary>
        /// <param name="machine">The machine.</param>
        /// <param name="newExpiration">The new expiration date.</param>
        /// <param name="reason">The reason for extending the lease.</param>
        /// <exception cref="WellaNor.Web.Common.ServiceValidationException">The user is invalid or the request could not be submitted.</exception>
        public virtual void SubmitLeaseExtensionRequest(VirtualMachine machine, DateTime? newExpiration, string reason)
        {
            var errors = new List<string>();
            String user = HttpContext.Current.User.Identity.Name;
            var normalizedUser = UserService.GetByUserName(user);

            // A null machine is rejected in the same way as an unknown user.
            if (normalizedUser != null && machine != null)
            {
                try
                {
                    //Submit lease extension request to the database
                    var leaseRequest = new LeaseExtensionRequest
                                           {
                                               RequestUser = normalizedUser,
                                               ProvisioningGroup = machine.HostReservation.ProvisioningGroup,
                                               RequestDescription = reason,
                                               CompleteDate = newExpiration,
                                               RequestID = Guid.NewGuid(),
                                               VirtualMachine = machine,
                                               VirtualMachineTemplate = machine.VirtualMachineTemplate,
                                               RequestTypeID = (int)RequestTypeT.ExtendLease,
                                               RequestDate = DateTime.Now
                                           };

                    // The request is saved before the administrators are notified. If notification
                    // throws, the saved request stays in the database and the caller still gets a
                    // validation error.
                    var session = SessionFactory.CreateSession();
                    session.GetRepository<LeaseExtensionRequest>().Add(leaseRequest);
                    session.Save();

                    //Send an email to all group administrators for the machine's provisioning group
                    var identityToken = new IdentityToken { User = HttpContext.Current.User.Identity.Name, ImpersonatingUser = string.Empty };
                    // The notification carries the same id, group, reason and date as the request
                    // just saved.
                    var shimmedRequest = new WellaNor.ManagementModel.Common.Shim.LeaseExtension
                                             {
                                                 GroupID = leaseRequest.ProvisioningGroup.GroupID,
                                                 Reason = leaseRequest.RequestDescription,
                                                 CompletionDate = leaseRequest.CompleteDate,
                                                 ID = leaseRequest.RequestID,
                                                 VirtualMachineID = leaseRequest.VirtualMachine.VirtualMachineID,
                                                 VirtualMachineName = leaseRequest.VirtualMachine.VirtualMachineName
                                             };

                    var context = session.GetContext<ManagementModelEntities>();

                    OperationHelpers.NotifyGroupAdminOfLeaseExtensionRequest(context, identityToken, shimmedRequest);
                }
                catch (Exception ex)
                {
                    LoggingService.LogError(ValidationMessages.LoggingError, "MachineService.RequestLeaseExtension", ex);
                    errors.Add(ex.Message);
                    throw new ServiceValidationException { ValidationErrors = errors };
                }
            }
            else
            {
                LoggingService.LogError(String.Format(CultureInfo.CurrentCulture, ValidationMessages.UserInvalid, user));
                errors.Add(String.Format(CultureInfo.CurrentCulture, ValidationMessages.UserInvalid, user));
                throw new ServiceValidationException { ValidationErrors = errors };
            }
        }

        /// <summary>
        /// Approves or rejects a machine request pending owner approval
        /// </summary>
        /// <param name="requestId">The request id</param>
        /// <param name="approve">Whether to approve a request</param>
        /// <exception cref="WellaNor.Web.Common.ServiceValidationException">The request could not be processed.</exception>
        public virtual void ApproveOrRejectNewMachineRequest(Guid requestId, bool approve)
        {
            var session = SessionFactory.CreateSession();
            var request = session.GetRepository<WellaNor.ManagementModel.Request>().GetById(requestId);
            // An unknown id or a request outside owner approval returns silently, with no error.
            if (request == null || request.ProvisioningGroup.GroupID != WellaNor.ManagementModel.ProvisioningGroup.OwnerApprovalGroupGuid)
            {
                // Either there is no request with the specified id or it is not associated with owner approval
                return;
            }

            var updatedApprovedRequests = new List<RequestUpdate>();
            var updatedRejectedRequests = new List<RequestUpdate>();
            var updatedRequest = new RequestUpdate() { RequestID = requestId, Information = string.Empty };

            // Exactly one of the two lists holds the request, and the other is passed empty.
            if (approve)
            {
                updatedApprovedRequests.Add(updatedRequest);
            }
            else
            {
                updatedRejectedRequests.Add(updatedRequest);
            }

            try
            {
                var identityToken = new IdentityToken { User = HttpContext.Current.User.Identity.Name, ImpersonatingUser = string.Empty };
                var context = session.GetContext<ManagementModelEntities>();

                WellaNor.ManagementModel.Shim.OperationHelpers.ProcessMachineRequests(context, identityToken, updatedApprovedRequests, updatedRejectedRequests);
            }
            catch (Exception ex)
            {
                // Callers see only the message of the original exception.
                throw new ServiceValidationException { ValidationErrors = new[] { ex.Message } };
            }
        }

        /// <summary>
        /// Gets a list of locations (strings) for a given non-Amazon machine request.
        /// </summary>
        /// <param name="request">The machine request.</param>
        /// <returns>A sorted list of distinct locations of hosts reserved for the request's group.</returns>
        protected virtual IEnumerable<string> GetNonAmazonMachineRequestLocations(MachineRequest request)
        {
            if (request != null && request.ProvisioningGroup != null)
            {
                var session = this.SessionFactory.CreateSession();
                // The name filter runs on the server. The reservation check runs in memory after
                // ToList, over every host's location property. A reservation whose Enabled is null
                // counts as disabled.
                var locations = session.GetRepository<HostProperty>()
                    .GetAll()
                    .Filter(hp => hp.PropertyName == "Vrm.DataCenter.Location")
                    .ToList()
                    .Where(hp => hp.Host.HostReservations.Any(hr => hr.Enabled.GetValueOrDefault() && hr.ProvisioningGroup.GroupID == request.ProvisioningGroup.GroupID));
                return locations.Select(hp => hp.PropertyValue).Distinct().OrderBy(pv => pv).ToList();
            }
            return null;
        }

        /// <summary>
        /// Retrieves a list of locations based on the reservations and the specific availability zones.
        /// </summary>
        /// <param name="request">The machine request.</param>
        /// <returns>A list of locations (strings).</returns>
        protected virtual IEnumerable<string> GetAmazonRequestLocations(AmazonMachineRequest request)
        {
            if (request != null)
            {
                var reservations = request.AmazonReservations;
                if (reservations != null)
                {
                    var locations = new HashSet<string>();
                    foreach (var ahr in reservations)
                    {
                        // Availability zones always count. Subnet zones are added only in the All
                        // mode, and the set keeps each name once, so zones "a" and "b" plus subnet
                        // zone "a" give {"a", "b"}.
                        locations.UnionWith(ahr.AvailabilityZones.Select(az => az.Name));
                        if (request.ProvisionInto == ProvisionInto.All)
                        {
                            locations.UnionWith(ahr.Subnets.Select(sn => sn.AvailabilityZone.Name));
                        }
                    }
                    return locations;
                }
            }
            return null;
        }

        /// <summary>
        /// Obtains a list of locations given the cloud's image and availability zones.
        /// </summary>
        /// <param name="request">The machine request.</param>
        /// <returns>List of locations (strings)</returns>
        protected virtual IEnumerable<string> GetMachineRequestAllowedLocationsForCloud(MachineRequest request)
        {
            var locations = new List<string>();
            // Only the first "__amazon.validImages" property is read, and its whole value is
            // matched against a single AmazonImageId.
            var validImageProperty = request.MachineRequestProperties.FirstOrDefault(cp => cp.PropertyName == "__amazon.validImages");
            if (validImageProperty != null)
            {
                var session = this.SessionFactory.CreateSession();
                var images = session.GetRepository<Image>().GetAll();
                var image = images.Filter(im => im.AmazonImageId == validImageProperty.PropertyValue).FirstOrDefault();
                if (image != null)
                {
                    // Zones from several regions are appended without removing repeats. The result
                    // is an empty list, never null, when nothing matches.
                    foreach (var region in image.Regions)
                    {
                        locations.AddRange(region.AvailabilityZones.Select(az => az.Name));
                    }
                }
            }
            return locations;
        }

        /// <summary>
        /// Creates one name value entry.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <param name="propertyValue">The property value.</param>
        /// <param name="isHidden">The hide property.</param>
        /// <param name="isEncrypted">The encrypted property.</param>
        /// <returns>New created name value instance.</returns>
        private static RequestProperty CreateNameValue(string propertyName, object propertyValue, bool isHidden = false, bool isEncrypted = false)
        {
            // A null value stays null. Any other value is stored through ToString, so 4 becomes
            // "4". Entries made here are never runtime.
            return new RequestProperty
            {
                PropertyName = propertyName,
                PropertyValue = propertyValue == null ? null : propertyValue.ToString(),
                IsEncrypted = isEncrypted,
                IsHidden = isHidden,
                IsRuntime = false
            };
        }

        /// <summary>
        /// Creates one name value entry.
        /// </summary>
        /// <param name="editableCustomProperty">The custom property associated with the blueprint.</param>
        /// <returns>New created name value instance.</returns>
        private static RequestProperty CreateNameValue(EditableCustomProperty editableCustomProperty)
        {
            return new RequestProperty
            {
                PropertyName = editableCustomProperty.PropertyName,
                PropertyValue = editableCustomProperty.PropertyValue,
                IsEncrypted = editableCustomProperty.IsEncrypted.GetValueOrDefault(),
                IsHidden = editableCustomProperty.IsHidden,
                IsRuntime = editableCustomProperty.IsRuntime.GetValueOrDefault()
            };
        }

        /// <summary>
        /// Performs operations to the Reclamation Request table (Approve/Deny)
        /// </summary>
        /// <param name="context">The management model context.</param>
        /// <param name="requestId">the ID of the reclamation request</param>
        /// <param name="eventName">event's name</param>
        /// <param name="data">data depending on eventName</param>
        private static void DoReclamationRequestEvent(ManagementModelEntities context, Guid requestId, string eventName, object data)
        {
            var identityToken = new IdentityToken { User = HttpContext.Current.User.Identity.Name, ImpersonatingUser = string.Empty };
            OperationHelpers.FireReclamationRequest(context, requestId, eventName, identityToken, data);
        }

        /// <summary>
        /// Gets a list of security groups for a given machine request and host reservations.
        /// </summary>
        /// <param name="request">The machine request.</param>
        /// <param name="validReservations">The valid host reservations for the request.</param>
        /// <returns>A list containing the relevant security groups.</returns>
        private static IEnumerable<SecurityGroup> GetAmazonRequestSecurityGroupsForSubnet(AmazonMachineRequest request, IEnumerable<AmazonHostReservation> validReservations)
        {
            var subnet = request.Subnet;
            // With no subnet chosen the id 0 is used. Only a group whose VPC has Id 0 can then
            // match.
            var vpcId = subnet != null ? subnet.VirtualPrivateCloud.Id : 0;
            return validReservations.SelectMany(
                ahr => ahr.SecurityGroups.Where(sg => sg.VirtualPrivateCloud != null && sg.VirtualPrivateCloud.Id == vpcId))
                .GroupBy(sg => sg.Id)
                .Select(g => g.First())
                .OrderBy(sg => sg.Name)
                .ToList();
        }

        /// <summary>
        /// Gets a list of security groups for a non-VPC Amazon machine request and host reservations.
        /// </summary>
        /// <param name="request">The machine request.</param>
        /// <param name="validReservations">The valid host reservations for the request.</param>
        /// <returns>A list containing the relevant security groups.</returns>
        private static IEnumerable<SecurityGroup> GetAmazonRequestSecurityGroupsForNonVpc(AmazonMachineRequest request, IEnumerable<AmazonHostReservation> validReservations)
        {
            string location = request.Location;
            // Only reservations without subnets are used here, and a null location accepts every
            // reservation. Groups are merged by Name, not Id, so same-named groups from different
            // reservations collapse to the first one.
            return validReservations.Where(ahr => ahr.Subnets.Count == 0)
                .Where(ahr => location == null || ahr.AvailabilityZones.Any(az => az.Name == location))
                .SelectMany(ahr => ahr.SecurityGroups)
                .GroupBy(sg => sg.Name)
                .Select(g => g.First())
                .OrderBy(sg => sg.Name)
                .ToList();
        }

        /// <summary>
        /// Constructs specific Amazon name-value properties from a request.
        /// </summary>
        /// <param name="request">The Amazon machine request.</param>
        /// <returns>List of Amazon name value properties.</returns>
        private static IEnumerable<RequestProperty> ConstructAmazonMachineRequestProperties(AmazonMachineRequest request)
        {
            var requestProperties = new List<RequestProperty>();
            if (request.InstanceTypeView != null)
            {
                // The third argument marks the entry hidden.
                requestProperties.Add(CreateNameValue("__amazon.instanceType", request.InstanceTypeView.ApiName, true));
            }

            if (request.ProvisionInto == ProvisionInto.Subnet && request.Subnet != null)
            {
                // The subnet's Id is stored, not its AmazonSubnetId.
                requestProperties.Add(CreateNameValue("__amazon.subnetId", request.Subnet.Id, true));
            }

            // Group ids are joined with commas, so ids 4 and 9 give "4,9". An empty selection
            // gives an empty string and no entry.
            string securityGroupsString = request.SecurityGroups != null
                                              ? String.Join(",", request.SecurityGroups.Select(sg => sg.Id).ToArray())
                                              : null;
            if (!string.IsNullOrEmpty(securityGroupsString))
            {
                requestProperties.Add(CreateNameValue("__amazon.securityGroups", securityGroupsString, true));
            }

            requestProperties.Add(CreateNameValue("__amazon.ebs.totalStorageRequested", request.TotalVolumeSize));

            // Any mode other than All counts as advanced and is stored as "true".
            var isAdvancedCapabilities = request.ProvisionInto != ProvisionInto.All;
            requestProperties.Add(CreateNameValue("__amazon_advancedCapabilitiesMode", isAdvancedCapabilities.ToString().ToLower(CultureInfo.CurrentCulture), true)); 
            
            return requestProperties;
        }

        /// <summary>
        /// Add value to input paramters of storage volume.
        /// </summary>
        /// <param name="request">The machine request.</param>
        /// <returns>The storage volume request properties.</returns>
        private static IEnumerable<RequestProperty> ConstructVolumeProperties(MachineRequest request)
        {
            var requestProperties = new List<RequestProperty>();

            if (request is AmazonMachineRequest)
            {
                int diskIndex = 0;
                foreach (var volume in request.Volumes)
                {
                    // Each volume is marked for attach and dirty, and its Owner is set to the
                    // signed-in user, before it is serialised.
                    volume.ToBeAttached = true;
                    volume.ToBeDeleted = false;
                    volume.IsDirty = true;
                    volume.Owner = HttpContext.Current.User.Identity.Name;

                    var awsVolume = volume.ToAmazonStorageVolume();
                    var xml = SerializeUtils.SerializeEntity(awsVolume);

                    // Keys run from zero in enumeration order, so two volumes give
                    // "__amazon.volumeAction0" and "__amazon.volumeAction1".
                    var volumeName = string.Format(CultureInfo.CurrentCulture, "{0}{1}", "__amazon.volumeAction", diskIndex);
                    requestProperties.Add(CreateNameValue(volumeName, xml));

                    diskIndex ++;
                }
            }
            else
            {
                int diskIndex = 0;
                foreach (var volume in request.Volumes)
                {
                    // disk size
                    requestProperties.Add(CreateNameValue(ReconfigurePropertyBag.FormDiskSizeKey(diskIndex), volume.Size));

                    // drive letter
                    if (volume.Device != null)
                        requestProperties.Add(CreateNameValue(ReconfigurePropertyBag.FormDiskLetterKey(diskIndex), volume.Device));

                    // drive label
                    if (volume.Label != null)
                        requestProperties.Add(CreateNameValue(ReconfigurePropertyBag.FormDiskLabelKey(diskIndex), volume.Label));

                    // storage policy
                    if (volume.StoragePolicy != null)
                        requestProperties.Add(CreateNameValue(ReconfigurePropertyBag.FormDiskStorageReservationPolicyKey(diskIndex), volume.StoragePolicy));

                    // is clone
                    if (volume.IsClone)
                        requestProperties.Add(CreateNameValue(ReconfigurePropertyBag.FormDiskIsCloneKey(diskIndex), "true"));

                    // SCVMM volume properties
                    var scvmmPropKey = ReconfigurePropertyBag.FormDiskDeviceKey(string.Empty, diskIndex);
                    if (volume.CustomProperties != null)
                    {
                        // Reserved storage-volume property names are skipped. The others are keyed
                        // as the disk's device prefix followed by the property name, keeping their
                        // encryption flag.
                        var volumeProps = volume.CustomProperties.Where(p => !CommonConstants.ReservedStorageVolumeProperties.Contains(p.PropertyName));
                        foreach (var volumeProp in volumeProps)
                        {
                            var key = string.Format(CultureInfo.CurrentCulture, "{0}{1}", scvmmPropKey, volumeProp.PropertyName);
                            requestProperties.Add(CreateNameValue(key, volumeProp.PropertyValue, false, volumeProp.IsEncrypted.GetValueOrDefault()));
                        }
                    }

                    // The index advances once per volume, so every key for a volume shares the
                    // same index.
                    diskIndex++;
                }
            }
   
            return requestProperties;
        }

        /// <summary>
        /// Normalizes the assign to user attribute.
        /// </summary>
        /// <param name="assignToUser">The assign to user name.</param>
        /// <param name="template">The Virtual machine template.</param>
        /// <returns>The normalized user.</returns>
        private string NormalizeAndValidateUser(string assignToUser, VirtualMachineTemplate template)
        {
            // assignToUser could be null (if the user doesn't have permissions to the Select a User field in the UI):
            //   in this case, we request the machine on behalf of the current user.
            assignToUser = !string.IsNullOrEmpty(assignToUser) ? assignToUser : HttpContext.Current.User.Identity.Name;
            var normalizedUser = SecurityModelContext.NormalizePrincipal(assignToUser);

            // A normaliser result that is null, empty or whitespace means the name could not be
            // resolved.
            if (string.IsNullOrWhiteSpace(normalizedUser))
            {
                LoggingService.LogError(ValidationMessages.UserInvalid, assignToUser);
                throw new ServiceValidationException { ValidationErrors = new[] { String.Format(CultureInfo.CurrentCulture, ValidationMessages.UserInvalid, assignToUser) } };
            }

            // The assignee must be in the other-user group even when it is the signed-in user.
            if (!UserService.IsUserInOtherUserGroup(normalizedUser))
            {
                LoggingService.LogError(ValidationMessages.UserNotInGroup, normalizedUser);
                throw new ServiceValidationException { ValidationErrors = new[] { String.Format(CultureInfo.CurrentCulture, ValidationMessages.UserNotInGroup, normalizedUser) } };
            }

            if (template != null)
            {
                // The template is looked up through a session scoped to
                // RequestNewSecuredVirtualMachine. If it is not visible there, the request is
                // refused; a null template skips this check.
                var session = SessionFactory.CreateSession(new Tuple<Type, string[]>(typeof(ManagementModelEntities), new[] { PermissionUtility.RequestNewSecuredVirtualMachine }));
                var authorizedTemplate = session.GetRepository<VirtualMachineTemplate>().GetAll()
                    .Filter(t => t.VirtualMachineTemplateID == template.VirtualMachineTemplateID)
                    .FirstOrDefault();

                if (authorizedTemplate == null)
                {
                    LoggingService.LogError(ValidationMessages.UserNotAllowedMachineFromTemplate, normalizedUser);
                    throw new ServiceValidationException { ValidationErrors = new[] { String.Format(CultureInfo.CurrentCulture, ValidationMessages.UserNotAllowedMachineFromTemplate, normalizedUser) } };
                }
            }

            return normalizedUser;
        }

        /// <summary>
        /// Check to see if a user can make a new machine request
        /// </summary>
        /// <param name="blueprint">Selected blueprint</param>
        private void ValidateCanMakeNewMachineRequest(Blueprint blueprint)
        {
            var errors = new List<string>();
            // Errors are collected so that missing reservations and a missing workflow are
            // reported together.
            if (blueprint.Template == null || blueprint.Group == null)
            {
                // Error: Cannot find blueprint
                errors.Add(ValidationMessages.CannotFindBlueprint);
            }
            else
            {
                // Check to make sure that there are host reservations available.
                var session = SessionFactory.CreateSession();
                // Only enabled reservations of this group for the template's machine type count.
                // MaxVMsPowerOn 0 means no cap; otherwise allocations must be below it, so a cap
                // of 10 with 10 machines allocated excludes the reservation.
                var reservations = session.GetRepository<BaseReservation>().GetAll()
                    .Filter<HostReservation>(hr => hr.ProvisioningGroup.GroupID == blueprint.Group.GroupID && hr.Enabled == true)
                    .Filter<HostReservation>(hr => hr.MaxVMsPowerOn == 0 || hr.MaxVMsPowerOn > hr.HostReservationStats.MachinesAllocated)
                    .Filter<HostReservation>(hr => hr.MachineType == blueprint.Template.MachineType);
                // The reservation query runs here, and only whether any reservation exists
                // matters.
                var anyMatchingReservation = reservations.ToEnumerable().Any();

                if (!anyMatchingReservation)
                {
                    errors.Add(ValidationMessages.NoHostReservationsAvailableForRequest);
                }

                // If a template is not linked to a PS workflow
                if (blueprint.Template.WorkflowInfo == null)
                {
                    errors.Add(ValidationMessages.NoProvisioningWorkflowsAvailableForRequest);
                }
            }
            if (errors.Count > 0)
            {
                throw new ServiceValidationException { ValidationErrors = errors };
            }
        }

        /// <summary>
        /// Creates a new machine request for Amazon based on the blueprint information.
        /// </summary>
        /// <param name="blueprint">The blueprint.</param>
        /// <returns>The Amazon machine request.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "This operation is very complex.")]
        private AmazonMachineRequest CreateAmazonMachineRequest(Blueprint blueprint)
        {
            // In any other case this returns null, and the caller then assigns to that null
            // request.
            if (blueprint != null && blueprint.Template != null && blueprint.Group != null && blueprint.Template.MachineType == 2)
            {
                var session = this.SessionFactory.CreateSession();
                var request = new AmazonMachineRequest();
                var template = blueprint.Template;
                var group = blueprint.Group;

                var amazonTemplate = session.GetRepository<AmazonVirtualMachineTemplate>()
                    .GetAll()
                    .Filter(a => a.VirtualMachineTemplateId == template.VirtualMachineTemplateID)
                    .FirstOrDefault();
                request.AmazonTemplate = amazonTemplate;

                var reservations = session.GetRepository<BaseReservation>()
                    .GetAll()
                    .Expand<HostReservation>(hr => hr.Host)
                    .Filter<HostReservation>(hr => hr.ProvisioningGroup.GroupID == group.GroupID)
                    .Filter<HostReservation>(hr => hr.MaxVMsPowerOn == 0 || hr.MaxVMsPowerOn > hr.HostReservationStats.MachinesAllocated)
                    .Filter<HostReservation>(hr => hr.Enabled == true)
                    .Filter<HostReservation>(hr => hr.MachineType == (int)MachineTypeT.Cloud);
                // The policy filter applies only when the template names a reservation policy.
                if (template.HostReservationPolicy != null)
                {
                    reservations = reservations.Filter<HostReservation>(hr => hr.HostReservationPolicy.id == template.HostReservationPolicy.id);
                }

                // amazonTemplate must exist for the template, because FirstOrDefault gives null
                // and this line dereferences it.
                var hosts = amazonTemplate.Image.Regions.Select(r => r.HostId).ToList();
                // Reservations are materialised here and then kept only if their host is one of
                // the image's region hosts. This requires Host, which is expanded above.
                var filteredReservations = reservations.ToList().Where(hr => hosts.Contains(hr.Host.HostID));
                var amazonHostReservations = new List<AmazonHostReservation>();
                // Each kept reservation costs one more query. The First() inside Expand is the
                // include-path form for collections and loads the VPC and zone data used later
                // when security groups, subnets and locations are read.
                foreach (var reservation in filteredReservations)
                {
                    amazonHostReservations.AddRange(
                        session.GetRepository<AmazonHostReservation>()
                            .GetAll()
                            .Expand(ahr => ahr.SecurityGroups.First().VirtualPrivateCloud)
                            .Expand(ahr => ahr.Subnets.First().AvailabilityZone)
                            .Expand(ahr => ahr.Subnets.First().VirtualPrivateCloud)
                            .Filter(ahr => ahr.HostReservationId == reservation.HostReservation.HostReservationID)
                            .ToList());
                }

                request.AmazonReservations = amazonHostReservations;
                return request;
            }
            return null;
        }
    }
}
