/*
 * Contract the web layer uses for the whole request life cycle. It covers listing and counting a
 * user's pending requests, approvals and reclamation requests. It also covers building and
 * submitting machine, app service and lease extension requests, and approving or rejecting them.
 * Request in these signatures is the alias for WellaNor.ManagementModel.Request set in the usings.
 */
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
using WellaNor.Web.Common.Resources;
using WellaNor.AmazonWSModel;
using Request = WellaNor.ManagementModel.Request;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// Creates, lists, approves and rejects machine requests.
    /// </summary>
    public interface IRequestService
    {
        IServerBackedCollection<Request> GetUserPendingRequests();
        IServerBackedCollection<ApprovalInstanceItem> GetUserPendingApprovals();
        int GetUserPendingRequestsCount();
        Request GetPendingRequestById(Guid requestId);
        IList<RequestProperty> GetPendingRequestApprovalProperties(Request request);
        /// <summary>
        /// Approvals are looked up by an int id, which is the kind of id
        /// ApproveOrRejectReconfigureRequest takes. New machine and reclamation requests are
        /// addressed by Guid instead.
        /// </summary>
        ApprovalInstanceItem GetPendingApprovalById(int id);
        bool IsPendingOwnerApproval(Request request);
        void ApproveOrRejectReconfigureRequest(int approvalId, bool approve);
        IServerBackedCollection<ReclamationRequest> GetUserReclamationRequests();
        ReclamationRequest GetReclamationRequestById(Guid requestId);
        void ApproveReclamationRequest(Guid requestId);
        void RejectReclamationRequest(Guid requestId, String reason);
        int GetUserReclamationRequestsCount();
        /// <summary>
        /// Callers that omit isPartOfAppService pass false.
        /// </summary>
        MachineRequest CreateMachineRequest(Blueprint blueprint, IPrincipal user, bool isPartOfAppService = false);
        IEnumerable<string> GetMachineRequestLocations(MachineRequest request);
        IEnumerable<InstanceTypeView> GetAmazonRequestInstanceTypes(AmazonMachineRequest request);
        IEnumerable<SecurityGroup> GetAmazonRequestSecurityGroups(AmazonMachineRequest request);
        IEnumerable<Subnet> GetAmazonRequestSubnets(AmazonMachineRequest request);
        /// <summary>
        /// Runtime properties and the request's new custom properties arrive as separate sequences.
        /// ConstructMachineProperties takes the same three arguments and returns them as one
        /// Collection of RequestProperty.
        /// </summary>
        void SubmitMachineRequest( MachineRequest machineRequest, IEnumerable<EditableCustomProperty> runtimeProperties, IEnumerable<EditableCustomProperty> newRequestCustomProperties);
        Collection<RequestProperty> ConstructMachineProperties(MachineRequest machineRequest, IEnumerable<EditableCustomProperty> runtimeProperties, IEnumerable<EditableCustomProperty> newRequestProperties);
        /// <summary>
        /// The number of machines and the identity token travel with the template and group ids in
        /// a single call.
        /// </summary>
        void SubmitAppServiceRequest(Guid templateId, Guid groupId, List<WellaNor.ManagementModel.Common.Shim.NameValue> appServiceProperties, int numMachinesToRequest, string normalizedName, IdentityToken identityToken, string reason);
        /// <summary>
        /// newExpiration is nullable, so an extension request can be submitted without a date.
        /// </summary>
        void SubmitLeaseExtensionRequest(VirtualMachine machine, DateTime? newExpiration, string reason);
        void ApproveOrRejectNewMachineRequest(Guid requestId, bool approve);
    }
}
