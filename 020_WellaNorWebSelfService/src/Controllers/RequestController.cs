using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using WellaNor.AmazonWSModel;
using WellaNor.AppServiceModel;
using WellaNor.Common.Enums;
using WellaNor.ManagementModel;
using WellaNor.ManagementModel.Common.Shim;
using Request = WellaNor.ManagementModel.Request;
using RequestType = WellaNor.Common.Enums.RequestType;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Services;
using WellaNor.Web.Common.Utilities;
using WellaNor.Web.SelfService.Models;
using WellaNor.Web.SelfService.Utilities;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using PropertyHelpers = WellaNor.Web.Common.Utilities.PropertyHelpers;
using IUserActionService = WellaNor.Web.SelfService.Services.IUserActionService;
using RequestedAllocationType = WellaNor.ManagementModel.Common.Enums.RequestedAllocationType;
using SerializeUtils = WellaNor.Common.Utils.SerializeUtils;

namespace WellaNor.Web.SelfService.Controllers
{
    [SiteMapFilter(SiteMapNodeKey = "NewRequest")]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    [Authorize(Roles = "Enumerate Requests, Enumerate Virtual Machines")]
    public class RequestController : BaseController
    {
        [GeneratedCode("T4MVC", "2.0")]
        public const string NameConst = "Request";

        // Session key constants
        protected const string RequestPropertyNameNotes = "__Notes";
        protected const string ApproveNewRequestModelSessionKey = "WellaNor_ApproveNewRequestModelSessionKey";
        protected const string RejectNewRequestModelSessionKey = "WellaNor_RejectNewRequestModelSessionKey";
        protected const string ReconfigureRequestModelSessionKey = "WellaNor_ReconfigureRequestModelSessionKey";

        [GeneratedCode("T4MVC", "2.0")]
        public readonly string Area = "";

        [GeneratedCode("T4MVC", "2.0")]
        public readonly string Name = "Request";

        [DebuggerNonUserCode]
        [GeneratedCode("T4MVC", "2.0")]
        protected RequestController(T4MVC.Dummy d)
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("T4MVC", "2.0")]
        public RequestController Actions
        {
            get { return MVCCore.Request; }
        }

        [GeneratedCode("T4MVC", "2.0")]
        [DebuggerNonUserCode]
        public ActionNamesClass ActionNames
        {
            get { return s_actions; }
        }

        public RequestController(IRequestService requestService, IBlueprintService blueprintService, IUserActionService userActionService, IEditableCustomPropertyService editableCustomPropertyService, IMachineService machineService, IAppServiceService appServiceService)
        {
            RequestService = requestService;
            BlueprintService = blueprintService;
            UserActionService = userActionService;
            EditableCustomPropertyService = editableCustomPropertyService;
            MachineService = machineService;
            AppServiceService = appServiceService;
        }

        protected IRequestService RequestService { get; set; }

        protected IBlueprintService BlueprintService { get; set; }

        protected IUserActionService UserActionService { get; set; }

        protected IEditableCustomPropertyService EditableCustomPropertyService { get; set; }
        
        protected IMachineService MachineService { get; set; }

        protected IAppServiceService AppServiceService { get; set; }

        #region Pending Requests section

        public virtual ActionResult PendingRequests()
        {
            return View();
        }

        public virtual ActionResult PendingRequestsJson([DataSourceRequest] DataSourceRequest request)
        {
            var allActions = new List<UserAction>();
            var itemActions = new Dictionary<string, string[]>();
            List<PendingRequestViewModel> pendingRequests = new List<PendingRequestViewModel>();

            var requests = RequestService.GetUserPendingRequests().ToList().Select(req =>
            {
                var actions = RequestService.IsPendingOwnerApproval(req)
                                ? UserActionService.GetOwnerApprovalRequestUserActions(req)
                                : new List<UserAction>();

                // Record actions avoiding duplicates
                actions.Where(action => !allActions.Contains(action)).ToList().ForEach(action => allActions.Add(action));

                // Record the specific actions to this item
                itemActions[req.RequestID.ToString()] = actions.Select(a => a.UserActionId).ToArray();

                return new PendingRequestViewModel(req);
            });

            pendingRequests.AddRange(requests);

            var outstandingApprovals = RequestService.GetUserPendingApprovals().ToList().Select(appr =>
            {
                var actions = UserActionService.GetOwnerApprovalRequestUserActions(appr);

                // Record actions avoiding duplicates
                actions.Where(action => !allActions.Contains(action)).ToList().ForEach(action => allActions.Add(action));

                // Record the specific actions to this item
                itemActions[appr.Id.ToString(CultureInfo.CurrentCulture)] = actions.Select(a => a.UserActionId).ToArray();
                
                return new PendingRequestViewModel(appr);
            });

            pendingRequests.AddRange(outstandingApprovals);

            var dataSourceResult = pendingRequests.ToDataSourceResult(request);

            var model = new
            {
                Data = dataSourceResult,
                ItemActions = itemActions,
                Actions = allActions.OrderBy(a => a.GroupIndex).ToList()
            };

            return Json(model, JsonRequestBehavior.AllowGet);
        }

        public virtual ActionResult PendingRequestDetails(Guid? requestId)
        {
            var model = new ItemDetailsModel();

            if (requestId.HasValue)
            {
                var request = RequestService.GetPendingRequestById(requestId.Value);

                if (request != null)
                {
                    model.Details.Add(Resources.Labels.MachineName, request.VirtualMachine.VirtualMachineExt.MachineName);
                    model.Details.Add(Resources.Labels.RequestDate, request.RequestDate.HasValue ? request.RequestDate.ToString() : string.Empty);
                    model.Details.Add(Resources.Labels.Description, request.RequestDescription);
                    model.Details.Add(Resources.Labels.RequestType, ((RequestType)request.RequestTypeID).GetDisplayString());
                    model.Details.Add(Resources.Labels.ApproverEmail, request.ProvisioningGroup.AdministratorEmail);

                    UserAction action = UserActionService.GetGenericMoreDetailsAction();
                    action.ActionRoute = new UrlHelper(Request.RequestContext).Action(MVCCore.Request.ActionNames.PendingRequestCompleteDetails, MVCCore.Request.Name, new { requestId });
                    model.MoreDetailsAction = action;
                }
            }


            return PartialView(MVCCore.Views.Shared.ItemDetails, model);
        }

        public virtual ActionResult PendingRequestInfo(Guid? requestId)
        {
            var model = new PendingRequestInfoModel();
            if (requestId.HasValue)
            {
                var request = RequestService.GetPendingRequestById(requestId.GetValueOrDefault());
                model.Request = request;
                if (request != null)
                {
                    var rps = RequestService.GetPendingRequestApprovalProperties(request);
                    model.InfoRequestProperties = rps;
                }
            }

            return PartialView(model);
        }

        public virtual ActionResult ReconfigureApprovalInfo(int? requestId)
        {
            var request = RequestService.GetPendingApprovalById(requestId.GetValueOrDefault());
            return PartialView(request);
        }

        public virtual ActionResult PendingRequestCompleteDetails(Guid? requestId)
        {
            var model = new ItemDetailsModel();

            if (requestId.HasValue)
            {
                var request = RequestService.GetPendingRequestById(requestId.Value);

                if (request != null)
                {
                    var type = request.RequestTypeID;
                    string requestType = string.Empty;

                    switch (type)
                    {
                        case 0:
                            requestType = Resources.Labels.MachineCreation;
                            break;
                        case 1:
                            requestType = Resources.Labels.LeaseExtension;
                            break;
                    }

                    var currentLeaseDays = request.RequestProperties
                        .Where(rp => rp.PropertyName == "VirtualMachine.LeaseDays")
                        .Select(prop => prop.PropertyValue).FirstOrDefault();

                    model.Details.Add(Resources.Labels.MachineName, request.VirtualMachine.VirtualMachineExt.MachineName);
                    model.Details.Add(Resources.Labels.RequestDate, request.RequestDate.HasValue ? request.RequestDate.ToString() : string.Empty);
                    model.Details.Add(Resources.Labels.Description, request.RequestDescription);
                    model.Details.Add(Resources.Labels.RequestType, requestType);
                    model.Details.Add(Resources.Labels.ApproverEmail, request.ProvisioningGroup.AdministratorEmail);
                    model.Details.Add(Resources.Labels.CPUs, request.VirtualMachine.VirtualMachineExt.VMCPUs.GetValueOrDefault().ToString(CultureInfo.CurrentCulture));
                    model.Details.Add(Resources.Labels.MemoryInMB, request.VirtualMachine.VMTotalMemoryMB.GetValueOrDefault().ToString(CultureInfo.CurrentCulture));
                    model.Details.Add(Resources.Labels.StorageInGB, request.VirtualMachine.VirtualMachineExt.VMTotalStorageGB.GetValueOrDefault().ToString(CultureInfo.CurrentCulture));
                    model.Details.Add(Resources.Labels.LeaseDays, currentLeaseDays);
                    model.Details.Add(Resources.Labels.ArchiveDays, request.VirtualMachine.ExpireDays.ToString(CultureInfo.CurrentCulture));
                }
            }

            return PartialView(MVCCore.Views.Shared.ItemDetails, model);
        }

        public virtual ActionResult ApproveReconfigureRequest(int[] itemIds)
        {
            var model = new ConfirmReconfigureApprovalModel { IsApprove = true };

            var requestId = itemIds.FirstOrDefault();
            var approval = RequestService.GetPendingApprovalById(requestId);
            model.ApprovalInstanceItem = approval;

            Session[ReconfigureRequestModelSessionKey] = model;

            return PartialView(MVCCore.Views.Request.ConfirmReconfigureApproval, model);
        }

        public virtual ActionResult RejectReconfigureRequest(int[] itemIds)
        {
            var model = new ConfirmReconfigureApprovalModel { IsApprove = false };

            var requestId = itemIds.FirstOrDefault();
            var approval = RequestService.GetPendingApprovalById(requestId);
            model.ApprovalInstanceItem = approval;

            Session[ReconfigureRequestModelSessionKey] = model;

            return PartialView(MVCCore.Views.Request.ConfirmReconfigureApproval, model);
        }

        [HttpPost]
        public virtual ActionResult ConfirmReconfigureApproval([SessionModelBinder(ReconfigureRequestModelSessionKey)] ConfirmReconfigureApprovalModel model)
        {
            IEnumerable<string> errors = null;

            if (model != null)
            {
                try
                {
                    RequestService.ApproveOrRejectReconfigureRequest(model.ApprovalItemId, model.IsApprove);
                }
                catch (ServiceValidationException ex)
                {
                    errors = ex.ValidationErrors;
                }
            }

            return this.ProcessAjaxResult(errors);
        }

        #endregion Pending Requests section

        #region Reclamation Requests section

        public virtual ActionResult ReclamationRequests()
        {
            return View();
        }

        public virtual ActionResult ReclamationRequestsJson([DataSourceRequest] DataSourceRequest request)
        {
            // Select all user reclamation requests
            var allActions = new List<UserAction>();
            var itemActions = new Dictionary<string, string[]>();

            var requests = RequestService.GetUserReclamationRequests().Project(req =>
            {
                var actions = UserActionService.GetAllowedReclamationRequestUserActions(User, req);

                // Record actions avoiding duplicates
                actions.Where(action => !allActions.Contains(action)).ToList().ForEach(action => allActions.Add(action));

                // Record the specific actions to this item
                itemActions[req.RequestID.ToString()] = actions.Select(a => a.UserActionId).ToArray();

                return new ReclamationRequestViewModel(req);
            });

            DataSourceResult dataSourceResult = requests.ToDataSourceResult(request);

            var model = new
            {
                Data = dataSourceResult,
                ItemActions = itemActions,
                Actions = allActions.OrderBy(a => a.GroupIndex).ToList()
            };

            return Json(model, JsonRequestBehavior.AllowGet);
        }

        public virtual ActionResult ReclamationRequestDetails(Guid? requestId)
        {
            var model = new ItemDetailsModel();

            if (requestId.HasValue)
            {
                var request = RequestService.GetReclamationRequestById(requestId.Value);

                if (request != null)
                {
                    model.Details.Add(Resources.Labels.MachineName, request.VirtualMachine.VirtualMachineExt.MachineName);
                    model.Details.Add(Resources.Labels.Status, request.Status);
                    model.Details.Add(Resources.Labels.Requestor, request.RequestUser.UserName);
                    model.Details.Add(Resources.Labels.RequestDate, request.RequestDate.HasValue ? request.RequestDate.ToString() : string.Empty);
                    model.Details.Add(Resources.Labels.ReasonForRequest, request.RequestComments);

                    UserAction action = UserActionService.GetGenericMoreDetailsAction();
                    action.ActionRoute = new UrlHelper(Request.RequestContext).Action(MVCCore.Request.ActionNames.ReclamationRequestCompleteDetails, MVCCore.Request.Name, new { requestId });
                    model.MoreDetailsAction = action;
                }
            }

            return PartialView(MVCCore.Views.Shared.ItemDetails, model);
        }

        public virtual ActionResult ReclamationRequestCompleteDetails(Guid? requestId)
        {
            var model = new ItemDetailsModel();

            if (requestId.HasValue)
            {
                var request = RequestService.GetReclamationRequestById(requestId.Value);

                if (request != null)
                {
                    model.Details.Add(Resources.Labels.MachineName, request.VirtualMachine.VirtualMachineExt.MachineName);
                    model.Details.Add(Resources.Labels.Status, request.Status);
                    model.Details.Add(Resources.Labels.Requestor, request.RequestUser.UserName);
                    model.Details.Add(Resources.Labels.RequestDate, request.RequestDate.HasValue ? request.RequestDate.ToString() : string.Empty);
                    model.Details.Add(Resources.Labels.ReasonForRequest, request.RequestComments);
                    model.Details.Add(Resources.Labels.LastAction, request.LastAction);
                    model.Details.Add(Resources.Labels.LastActionUser, request.LastActionUser);
                    model.Details.Add(Resources.Labels.LastActionDate, request.LastActionDate.ToString());
                    model.Details.Add(Resources.Labels.Description, request.RequestDescription);
                }
            }

            return PartialView(MVCCore.Views.Shared.ItemDetails, model);
        }
        #endregion Reclamation Requests section

        public virtual ActionResult ApproveNewMachineRequest(Guid[] itemIds, string userActionId)
        {
            var model = ConstructMachineRequestActionModel(itemIds.FirstOrDefault(), userActionId);

            if (Session != null)
            {
                Session[ApproveNewRequestModelSessionKey] = model;
            }

            return PartialView(MVCCore.Views.Shared.ConfirmUserAction, model);
        }

        [HttpPost]
        public virtual ActionResult ApproveNewMachineRequest([SessionModelBinder(ApproveNewRequestModelSessionKey)] ConfirmUserActionModel<Request> model)
        {
            IEnumerable<string> errors = null;

            if (model != null)
            {
                IEnumerable<Request> requests = model.SelectedItems;

                try
                {
                    if (requests != null)
                    {
                        foreach (Request request in requests)
                        {
                            RequestService.ApproveOrRejectNewMachineRequest(request.RequestID, true);
                        }
                    }
                }
                catch (ServiceValidationException ex)
                {
                    errors = ex.ValidationErrors;
                }
            }

            return this.ProcessAjaxResult(errors);
        }

        public virtual ActionResult RejectNewMachineRequest(Guid[] itemIds, string userActionId)
        {
            var model = ConstructMachineRequestActionModel(itemIds.FirstOrDefault(), userActionId);

            if (Session != null)
            {
                Session[RejectNewRequestModelSessionKey] = model;
            }

            return PartialView(MVCCore.Views.Shared.ConfirmUserAction, model);
        }

        [HttpPost]
        public virtual ActionResult RejectNewMachineRequest([SessionModelBinder(RejectNewRequestModelSessionKey)] ConfirmUserActionModel<Request> model)
        {
            IEnumerable<string> errors = null;

            if (model != null)
            {
                IEnumerable<Request> requests = model.SelectedItems;

                try
                {
                    if (requests != null)
                    {
                        foreach (Request request in requests)
                        {
                            RequestService.ApproveOrRejectNewMachineRequest(request.RequestID, false);
                        }
                    }
                }
                catch (ServiceValidationException ex)
                {
                    errors = ex.ValidationErrors;
                }
            }

            return this.ProcessAjaxResult(errors);
        }

        [Authorize(Roles = "Request New Virtual Machine, Manage Virtual Machine, Manage Hosts")]
        [SiteMapFilter(SiteMapNodeKey = "MyMachines")]
        public virtual ActionResult ApproveReclamationRequest(Guid[] itemIds)
        {
            var requestId = itemIds.FirstOrDefault();
            var request = RequestService.GetReclamationRequestById(requestId);

            return PartialView(request);
        }

        [ActionName("ApproveReclamationRequest"), HttpPost, Authorize(Roles = "Request New Virtual Machine, Manage Virtual Machine, Manage Hosts")]
        public virtual ActionResult ApproveReclamationRequestPost(Guid requestId)
        {
            IEnumerable<string> errors = null;

            try
            {
                RequestService.ApproveReclamationRequest(requestId);
            }
            catch (ServiceValidationException ex)
            {
                errors = ex.ValidationErrors;
            }

            return this.ProcessAjaxResult(errors);
        }

        [Authorize(Roles = "Request New Virtual Machine, Manage Virtual Machine, Manage Hosts")]
        [SiteMapFilter(SiteMapNodeKey = "MyMachines")]
        public virtual ActionResult RejectReclamationRequest(Guid[] itemIds)
        {
            var requestId = itemIds.FirstOrDefault();
            var request = RequestService.GetReclamationRequestById(requestId);
            var model = new RejectReclamationRequestModel() { RequestId = requestId };
            if (request != null)
            {
                model.MachineName = request.VirtualMachine.VirtualMachineExt.MachineName;
            }

            return PartialView(model);
        }

        [HttpPost, Authorize(Roles = "Request New Virtual Machine, Manage Virtual Machine, Manage Hosts")]
        public virtual ActionResult RejectReclamationRequest(RejectReclamationRequestModel model)
        {
            IEnumerable<string> errors = null;

            if (model != null)
            {
                var requestId = model.RequestId;
                var rejectionReason = string.IsNullOrEmpty(model.OtherReason) ? model.Reason : string.Format(CultureInfo.CurrentCulture, "{0}  {1}", model.Reason, model.OtherReason);

                if (string.IsNullOrEmpty(rejectionReason))
                {
                    errors = new[] { string.Format(CultureInfo.CurrentCulture, Resources.Messages.RequiredFieldFormatted, Resources.Labels.Reason) };
                }
                else
                {
                    try
                    {
                        RequestService.RejectReclamationRequest(requestId, rejectionReason);
                    }
                    catch (ServiceValidationException ex)
                    {
                        errors = ex.ValidationErrors;
                    }
                }
            }

            return this.ProcessAjaxResult(errors);
        }


        #region New Request section

        [Authorize(Roles = "Request New Virtual Machine")]
        [Authorize(Roles="Request New Virtual Machine, Manage Virtual Machine, Manage Hosts")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        public virtual ActionResult NewRequest(int? appServiceId, Guid templateId, Guid groupId)
        {
            string templateName = string.Empty;

            try
            {
                // If an appServiceId is provided, we are creating an appservice request. A VirtualMachineTemplateId and ProvisioningGroupId 
                // must also be provided to ensure a user has permissions to create this request
                if (appServiceId.HasValue && appServiceId.Value > 0)
                {
                    var appService = AppServiceService.GetAppServiceTemplate(appServiceId);
                    var bp = BlueprintService.GetUserBlueprintForTemplateAndGroup(appService.VirtualMachineTemplate.VirtualMachineTemplateID, groupId, null);
                    templateName = bp.Template.VirtualMachineTemplateName;
                    var model = CreateAppServiceRequest(appServiceId.Value, groupId, appService, bp);
                    return PartialView(MVCCore.Views.Request.AppService, model);
                }
                else // Create a straight machine request
                {
                    var blueprint = BlueprintService.GetUserBlueprintForTemplateAndGroup(templateId, groupId, null);
                    templateName = blueprint.Template.VirtualMachineTemplateName;
                    var machineRequest = RequestService.CreateMachineRequest(blueprint, User);
                    var model = ConstructNewRequestModel(machineRequest, string.Empty);
                    Session["WellaNor_NewRequestModel"] = model;
                    return PartialView(model);
                }
            }
            catch (ServiceValidationException ex)
            {
                var errors = ex.ValidationErrors;
                var model = new CustomValidationErrorModel
                {
                    ErrorHeading = string.Format(CultureInfo.CurrentCulture, Resources.Messages.RequestInstructionsError, "<b>" + templateName + "</b>"),
                    Errors = errors
                };
                return PartialView(MVCCore.Views.Shared.DialogValidationError, model);
            }
        }

        [HttpPost]
        [Authorize(Roles = "Request New Virtual Machine")]
        public virtual ActionResult NewRequest(
            [SessionModelBinder("WellaNor_NewRequestModel")] NewRequestModel model,
            [SessionModelBinder("WellaNor_NewRequestStorageModel")] StorageVolumesModel storageVolumesModel)
        {
            IEnumerable<string> errors = null;

            if (model != null)
            {
                try
                {
                    if (model.IsStorageVisible && storageVolumesModel != null)
                    {
                        model.MachineRequest.Volumes = storageVolumesModel.Volumes;
                    }
                    RequestService.SubmitMachineRequest(
                        model.MachineRequest,
                        model.NewRequestDynamicProperties != null
                        ? model.NewRequestDynamicProperties.DynamicEditableCustomProperties
                        : null,
                        model.NewRequestCustomProperties != null ? model.ResolvedCustomProperties : null);
                }
                catch (InvalidOperationException ex)
                {
                    errors = new[] { ex.Message };
                }
                catch (ServiceValidationException ex)
                {
                    errors = ex.ValidationErrors;
                }
            }

            return this.ProcessAjaxResult(errors);
        }

        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        [HttpPost, Authorize(Roles = "Request New Virtual Machine")]
        public virtual ActionResult NewAppServiceRequest([SessionModelBinder("NewAppServiceRequestModel")] NewAppServiceRequestModel model)
        {
            IEnumerable<string> errors = null;

            if (model != null)
            {
                try
                {
                    int numMachines = model.NewAppServiceRequest.MachineRequest.NumberOfMachines.HasValue ? (int)model.NewAppServiceRequest.MachineRequest.NumberOfMachines.Value : (int)model.NewAppServiceRequest.MachineRequest.MinNumberOfMachines;

                    // Create a structured array of properties (1 for each component) to send up as the request properties.
                    List<CustomProperty> appServiceProperties = CombineAppServiceProperties(model);

                    var id = new IdentityToken()
                    {
                        User = User.Identity.Name,
                        ImpersonatingUser = String.Empty
                    };

                    // Need to convert it to Shim.NameValue for the service.
                    var machineProperties = new List<NameValue>();
                    appServiceProperties.ForEach(ep => machineProperties.Add(new NameValue
                    {
                        Name = ep.PropertyName,
                        Value = ep.PropertyValue,
                        IsEncrypted = ep.IsEncrypted,
                        IsHidden = ep.IsHidden,
                        IsRuntime = ep.IsRuntime
                    }));
                    
                    RequestService.SubmitAppServiceRequest(
                        model.TemplateId, model.GroupId,
                        machineProperties,
                        numMachines, model.Owner, id, model.ReasonForRequest);
                }
                catch (InvalidOperationException ex)
                {
                    errors = new[] { ex.Message };
                }
                catch (ServiceValidationException ex)
                {
                    errors = ex.ValidationErrors;
                }
            }

            return this.ProcessAjaxResult(errors);
        }

        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        public List<CustomProperty> CombineAppServiceProperties(NewAppServiceRequestModel model)
        {
            var appProperties = new List<CustomProperty>();
            var numInstances = new Dictionary<int, int>();

            foreach (var cmt in model.ComponentMachineTemplateModels)
            {
                var componentId = cmt.Id;
                var instances = cmt.NewComponentMachineRequest.MachineRequest.NumberOfMachines;
                numInstances.Add(componentId, (int)instances.Value);

                var componentProperties = RequestService.ConstructMachineProperties(cmt.NewComponentMachineRequest.MachineRequest,
                    cmt.NewComponentMachineRequest.NewRequestDynamicProperties == null ? null : cmt.NewComponentMachineRequest.NewRequestDynamicProperties.DynamicEditableCustomProperties,
                    cmt.NewComponentMachineRequest.NewRequestCustomProperties == null ? null : cmt.NewComponentMachineRequest.ResolvedCustomProperties);

                foreach (var ep in componentProperties)
                {
                    var prefixedName = AppServiceHelpers.GeneratePropertyNameForComponent(componentId, ep.PropertyName);

                    // Leasing for individual machines is in AppServices currently unimplemented. Machines in an appservice do not support lease extensions.
                    if (!prefixedName.Contains("VirtualMachine.LeaseDays"))
                    {
                        PropertyHelpers.AddProperty(appProperties, prefixedName,
                            ep.PropertyValue,
                            ep.IsHidden, ep.IsRuntime,
                            ep.IsEncrypted, true);
                    }
                }
            }
            PropertyHelpers.AddProperty(appProperties, "__MultiMachine.Provision.NumberOfInstances", SerializeUtils.SerializeEntity(numInstances), false, false, false, false);
                        
            // determine whether it is a datacenter or cloud request
            if (model.NewAppServiceRequest.MachineRequest.MachineType == MachineType.Cloud)
            {
                PropertyHelpers.AddProperty(appProperties, "__requested_allocation_type", ((int)model.ProvisionInto).ToString(CultureInfo.InvariantCulture), false, false, false, false);
            }
            // This handles appservice request custom properties. This is because each request method is completely different, we need to construct the properties individually.
            if (model.NewAppServiceRequest.NewRequestCustomProperties != null && model.NewAppServiceRequest.NewRequestCustomProperties.EditableCustomProperties != null)
            {
                foreach (var cp in model.NewAppServiceRequest.ResolvedCustomProperties)
                {
                    PropertyHelpers.AddProperty(appProperties, cp.PropertyName, cp.PropertyValue, cp.IsHidden, cp.IsRuntime.HasValue ? cp.IsRuntime.Value : true, cp.IsEncrypted.HasValue ? cp.IsEncrypted.Value : false, true);
                }
            }

            if (model.NewAppServiceRequest.NewRequestDynamicProperties != null && model.NewAppServiceRequest.NewRequestDynamicProperties.DynamicEditableCustomProperties != null)
            {
                foreach (var cp in model.NewAppServiceRequest.NewRequestDynamicProperties.DynamicEditableCustomProperties)
                {
                    if (cp.IsEncrypted == true)
                    {
                        cp.PropertyValue = EditableCustomPropertyService.ScramblePropertyValue(string.Empty, cp.PropertyValue);
                    }

                    PropertyHelpers.AddProperty(appProperties, cp.PropertyName, cp.PropertyValue, cp.IsHidden, cp.IsRuntime.HasValue ? cp.IsRuntime.Value : true, cp.IsEncrypted.HasValue ? cp.IsEncrypted.Value : false, true);
                }
            }

            // Notes is an AppService level property, so don't prefix it. 
            PropertyHelpers.AddProperty(appProperties, RequestPropertyNameNotes, model.Description, false, false, false, false);

            // LeaseDays is also an AppService level property, so don't prefix it.
            PropertyHelpers.AddProperty(appProperties, "VirtualMachine.LeaseDays", model.LeaseInDays.ToString(CultureInfo.InvariantCulture), false, false, false, false);

            return appProperties;
        }

        [Authorize(Roles = "Request New Virtual Machine")]
        public virtual ActionResult SelectInstanceType([SessionModelBinder("WellaNor_NewRequestModel")] NewRequestModel model, string instanceTypeApiName)
        {
            if (model != null && model.AmazonMachineRequest != null)
            {
                var amazonRequest = model.AmazonMachineRequest;
                var selectedInstanceType = model.AvailableInstanceTypes.FirstOrDefault(i => i.ApiName == instanceTypeApiName);
                if (selectedInstanceType != null)
                {
                    var detailsCpuMemAndStorage = new
                    {
                        Cpu = selectedInstanceType.VirtualCores,
                        Memory = selectedInstanceType.MemoryMB,
                        Storage = selectedInstanceType.StorageGB
                    };

                    amazonRequest.InstanceTypeView = selectedInstanceType;
                    return Json(detailsCpuMemAndStorage, JsonRequestBehavior.AllowGet);
                }
            }
            return Json(String.Empty, JsonRequestBehavior.AllowGet);
        }

        [Authorize(Roles = "Request New Virtual Machine")]
        public virtual ActionResult SelectInstanceTypeForComponent(string instanceTypeApiName, int componentIndex)
        {
            var model = Session["NewAppServiceRequestModel"] as NewAppServiceRequestModel;

            if (model != null)
            {
                var componentModel = model.ComponentMachineTemplateModels[componentIndex];
                var newRequestModel = componentModel.NewComponentMachineRequest;
                var amazonRequest = newRequestModel.AmazonMachineRequest;

                if (amazonRequest != null)
                {
                    var selectedInstanceType = newRequestModel.AvailableInstanceTypes.FirstOrDefault(i => i.ApiName == instanceTypeApiName);
                    if (selectedInstanceType != null)
                    {
                        var detailsCpuMemAndStorage = new
                        {
                            Cpu = selectedInstanceType.VirtualCores,
                            Memory = selectedInstanceType.MemoryMB,
                            Storage = selectedInstanceType.StorageGB
                        };

                        amazonRequest.InstanceTypeView = selectedInstanceType;
                        return Json(detailsCpuMemAndStorage, JsonRequestBehavior.AllowGet);
                    }
                }
            }

            return Json(String.Empty, JsonRequestBehavior.AllowGet);
        }

        public virtual ActionResult NewRequestAmazonNetwork([SessionModelBinder("WellaNor_NewRequestModel")] NewRequestModel model)
        {
            if (model != null && model.AmazonMachineRequest != null)
            {
                var amazonRequest = model.AmazonMachineRequest;

                if (model.IsSubnetFieldsVisible)
                {
                    model.AvailableSubnets = RequestService.GetAmazonRequestSubnets(amazonRequest);
                    if (amazonRequest.Subnet == null)
                    {
                        amazonRequest.Subnet = model.AvailableSubnets.FirstOrDefault();
                    }
                }
                else
                {
                    amazonRequest.Subnet = null;
                }

                model.AvailableSecurityGroups = RequestService.GetAmazonRequestSecurityGroups(amazonRequest);
            }
            return PartialView(model);
        }

        [Authorize(Roles = "Request New Virtual Machine")]
        public virtual ActionResult NewRequestCustomProperties([SessionModelBinder("WellaNor_NewRequestModel")] NewRequestModel model)
        {
            EditableCustomPropertiesModel customProperties = null;
            if (model != null)
            {
                customProperties = model.NewRequestCustomProperties;   
            }

            return PartialView(MVCCore.Views.Shared.EditableCustomProperties, customProperties);
        }

        public virtual ActionResult NewRequestCustomPropertiesJson([DataSourceRequest] DataSourceRequest request,
            [SessionModelBinder("WellaNor_NewRequestModel")] NewRequestModel model)
        {
            var allEntries = (model != null && model.NewRequestCustomProperties != null && model.NewRequestCustomProperties.EditableCustomProperties != null) ?
                model.NewRequestCustomProperties.EditableCustomProperties.Select(p => p).Where(p => !CommonConstants.ReservedStorageVolumeProperties.Contains(p.PropertyName)).ToList() :
                new List<EditableCustomProperty>();

            var dataSourceResult = allEntries.ToDataSourceResult(request);

            return Json(dataSourceResult, JsonRequestBehavior.AllowGet);
        }

        public virtual ActionResult AddNewRequestCustomPropertyJson([SessionModelBinder("WellaNor_NewRequestModel")] NewRequestModel model, [DataSourceRequest] DataSourceRequest request, EditableCustomProperty editableCustomProperty)
        {
            var allEntries = model.NewRequestCustomProperties.EditableCustomProperties;
            try
            {
                EditableCustomPropertyService.AddEditableCustomProperty(allEntries, editableCustomProperty);
            }
            catch (ServiceValidationException ex)
            {
                ex.ValidationErrors.ToList().ForEach(error => ModelState.AddModelError(string.Empty, error));
            }
            var dataSourceResult = new[] { editableCustomProperty }.ToDataSourceResult(request, this.ModelState);

            return Json(dataSourceResult);
        }

        public virtual ActionResult EditNewRequestCustomPropertyJson([SessionModelBinder("WellaNor_NewRequestModel")] NewRequestModel model, 
            [DataSourceRequest] DataSourceRequest request, EditableCustomProperty editableCustomProperty)
        {
            var allEntries = model.NewRequestCustomProperties.EditableCustomProperties;
            try
            {
                EditableCustomPropertyService.EditEditableCustomProperty(allEntries, editableCustomProperty);
            }
            catch (ServiceValidationException ex)
            {
                ex.ValidationErrors.ToList().ForEach(error => ModelState.AddModelError(string.Empty, error));
            }
            var dataSourceResult = new[] { editableCustomProperty }.ToDataSourceResult(request, this.ModelState);

            return Json(dataSourceResult);
        }

        public virtual ActionResult DeleteNewRequestCustomPropertyJson([SessionModelBinder("WellaNor_NewRequestModel")] NewRequestModel model, 
            [DataSourceRequest] DataSourceRequest request, EditableCustomProperty editableCustomProperty)
        {
            var allEntries = model.NewRequestCustomProperties.EditableCustomProperties;
            try
            {
                EditableCustomPropertyService.DeleteEditableCustomProperty(allEntries, editableCustomProperty);
            }
            catch (ServiceValidationException ex)
            {
                ex.ValidationErrors.ToList().ForEach(error => ModelState.AddModelError(string.Empty, error));
            }
            return Json(this.ModelState.ToDataSourceResult());
        }

        // NewAppServiceRequestCustomProperties follows much the same code as NewRequestCustomProperties. They are not the same because NewAppServiceRequest
        // is a different model which holds multiple NewRequestModels. These functions allow the new custom properties to be edited for an individual
        // machine, or shared amongst the entire AppServiceRequest instead.
        [Authorize(Roles = "Request New Virtual Machine")]
        public virtual ActionResult NewAppServiceRequestCustomProperties(int? componentIndex, [SessionModelBinder("NewAppServiceRequestModel")] NewAppServiceRequestModel model)
        {
            EditableCustomPropertiesModel customProperties = null;
            if (model != null)
            {
                // If a component index was provided, this is a component specific custom property editor.
                if (componentIndex.HasValue)
                {
                    customProperties = model.ComponentMachineTemplateModels[componentIndex.Value].NewComponentMachineRequest.NewRequestCustomProperties;
                    customProperties.EditableCustomPropertiesCallbackParameters.Remove("componentIndex");
                    customProperties.EditableCustomPropertiesCallbackParameters.Add("componentIndex", componentIndex.ToString()); // AppService component index
                }
                else
                {
                    customProperties = model.NewAppServiceRequest.NewRequestCustomProperties;
                }

                // The callbacks bind the session's NewAppServiceRequestModel: a component's templateId would replace the service's TemplateId.
                customProperties.EditableCustomPropertiesCallbackParameters.Remove("templateId");
                customProperties.EditableCustomPropertiesCallbackParameters.Remove("groupId");

                customProperties.CallbackAction = ActionNames.NewAppServiceRequestCustomPropertiesJson;
                customProperties.CallbackAddAction = ActionNames.AddNewAppServiceRequestCustomPropertyJson;
                customProperties.CallbackEditAction = ActionNames.EditNewAppServiceRequestCustomPropertyJson;
                customProperties.CallbackDeleteAction = ActionNames.DeleteNewAppServiceRequestCustomPropertyJson;
            }

            return PartialView(MVCCore.Views.Shared.EditableCustomProperties, customProperties);
        }

        public virtual ActionResult NewAppServiceRequestCustomPropertiesJson(int? componentIndex,
                                                                             [DataSourceRequest] DataSourceRequest request,
                                                                             [SessionModelBinder("NewAppServiceRequestModel")]NewAppServiceRequestModel model)
        {
            // Determine if this callback is for modifying component custom properties or appservice custom properties
            var customProperties = componentIndex.HasValue ? model.ComponentMachineTemplateModels[componentIndex.Value].NewComponentMachineRequest.NewRequestCustomProperties : model.NewAppServiceRequest.NewRequestCustomProperties;

            var allEntries = customProperties.EditableCustomProperties;

            var dataSourceResult = allEntries.ToDataSourceResult(request);

            return Json(dataSourceResult, JsonRequestBehavior.AllowGet);
        }

        public virtual ActionResult AddNewAppServiceRequestCustomPropertyJson(int? componentIndex,
                                                                              [SessionModelBinder("NewAppServiceRequestModel")] NewAppServiceRequestModel model,
                                                                              [DataSourceRequest] DataSourceRequest request,
                                                                              EditableCustomProperty editableCustomProperty)
        {
            IList<EditableCustomProperty> allEntries = null;
            if (model != null)
            {              
                EditableCustomPropertiesModel customProperties = componentIndex.HasValue ? model.ComponentMachineTemplateModels[componentIndex.Value].NewComponentMachineRequest.NewRequestCustomProperties : model.NewAppServiceRequest.NewRequestCustomProperties;
                allEntries = customProperties.EditableCustomProperties;
            }
            if (allEntries != null)
            {
                try
                {
                    EditableCustomPropertyService.AddEditableCustomProperty(allEntries, editableCustomProperty);
                }
                catch (ServiceValidationException ex)
                {
                    ex.ValidationErrors.ToList().ForEach(error => ModelState.AddModelError(string.Empty, error));
                }
            }
            var dataSourceResult = new[] { editableCustomProperty }.ToDataSourceResult(request, this.ModelState);

            return Json(dataSourceResult);
        }

        public virtual ActionResult EditNewAppServiceRequestCustomPropertyJson(int? componentIndex,
                                                                               [SessionModelBinder("NewAppServiceRequestModel")] NewAppServiceRequestModel model,
                                                                               [DataSourceRequest] DataSourceRequest request,
                                                                               EditableCustomProperty editableCustomProperty)
        {
            IList<EditableCustomProperty> allEntries = null;
            if (model != null)
            {
                EditableCustomPropertiesModel customProperties = componentIndex.HasValue ? model.ComponentMachineTemplateModels[componentIndex.Value].NewComponentMachineRequest.NewRequestCustomProperties : model.NewAppServiceRequest.NewRequestCustomProperties;               
                
                allEntries = customProperties.EditableCustomProperties;
            }
            if (allEntries != null)
            {
                try
                {
                    EditableCustomPropertyService.EditEditableCustomProperty(allEntries, editableCustomProperty);
                }
                catch (ServiceValidationException ex)
                {
                    ex.ValidationErrors.ToList().ForEach(error => ModelState.AddModelError(string.Empty, error));
                }
            }
            var dataSourceResult = new[] { editableCustomProperty }.ToDataSourceResult(request, this.ModelState);

            return Json(dataSourceResult);
        }

        public virtual ActionResult DeleteNewAppServiceRequestCustomPropertyJson(int? componentIndex,
                                                                                 [SessionModelBinder("NewAppServiceRequestModel")] NewAppServiceRequestModel model,
                                                                                 [DataSourceRequest] DataSourceRequest request,
                                                                                 EditableCustomProperty editableCustomProperty)
        {
            IList<EditableCustomProperty> allEntries = null;
            if (model != null)
            {              
                EditableCustomPropertiesModel customProperties = componentIndex.HasValue ? model.ComponentMachineTemplateModels[componentIndex.Value].NewComponentMachineRequest.NewRequestCustomProperties : model.NewAppServiceRequest.NewRequestCustomProperties;               
                allEntries = customProperties.EditableCustomProperties;
            }
            if (allEntries != null)
            {
                try
                {
                    EditableCustomPropertyService.DeleteEditableCustomProperty(allEntries, editableCustomProperty);
                }
                catch (ServiceValidationException ex)
                {
                    ex.ValidationErrors.ToList().ForEach(error => ModelState.AddModelError(string.Empty, error));
                }
            }
            return Json(this.ModelState.ToDataSourceResult());
        }

        [Authorize(Roles = "Request New Virtual Machine")]
        public virtual ActionResult UpdateNewRequestDynamicProperties(
            [SessionModelBinder("WellaNor_NewRequestModel")] NewRequestModel model,
            string listPropertyName, string filterValue)
        {
            var filteredItems = model != null && model.NewRequestDynamicProperties != null
                                    ? EditableCustomPropertyService.FilterPropertyValueList(
                                        model.NewRequestDynamicProperties.DynamicEditableCustomProperties,
                                        listPropertyName, filterValue)
                                    : null;

            return Json(filteredItems, JsonRequestBehavior.AllowGet);
        }

        private static void InitializeOtherProperties(NewRequestModel model)
        {
            if (model != null)
            {
                model.LeaseDaysRow.IsReadOnly = !model.LeaseDaysRow.IsVisible;
                model.LeaseDaysRow.IsVisible = true;

                model.CpuRow.IsReadOnly = !model.CpuRow.IsVisible;
                model.CpuRow.IsVisible = true;

                model.MemoryRow.IsReadOnly = !model.MemoryRow.IsVisible;
                model.MemoryRow.IsVisible = true;

                if (model.MachineRequest.MachineType != MachineType.Amazon)
                {
                    model.StorageRow.IsReadOnly = !model.StorageRow.IsVisible || model.StorageRow.IsReadOnly;
                    model.StorageRow.IsVisible = true;
                }
            }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        private NewAppServiceRequestModel CreateAppServiceRequest(int appServiceId, Guid groupId, AppServiceTemplate appService, Blueprint appServiceBlueprint)
        {
            MachineRequest request = null;
            request = RequestService.CreateMachineRequest(appServiceBlueprint, User, false);

            NewRequestModel newRequestModel = ConstructNewRequestModel(request, "NewAppServiceRequest.");

            //Hook up the lease slider control.
            var theAppTemplate = appService.VirtualMachineTemplate;

            var minLeaseDaysString = PropertyHelper.GetProperty(theAppTemplate.VirtualMachineTemplateProperties, "__approval_leasedays");

            var maxLeaseDays = theAppTemplate.LeaseDaysMax.HasValue ? (decimal?) theAppTemplate.LeaseDaysMax.Value : null;
            var minLeaseDays = (decimal)theAppTemplate.LeaseDays;
            var minLeaseDaysInt = string.IsNullOrEmpty(minLeaseDaysString) ? (int?)null : minLeaseDaysString.ToInt();
            var minLeaseDaysDecimal = minLeaseDaysInt.HasValue ? (decimal?)minLeaseDaysInt.Value : null;
            var isUnlimitedDaysAndEmptySlider = !maxLeaseDays.HasValue || minLeaseDays <= 0;
            var leaseInDays = new SliderEditRow("LeaseInDays", "LeaseInDays", Resources.Labels.Lease__days_, true, minLeaseDays, maxLeaseDays, 1, 30, minLeaseDaysDecimal, Resources.Messages.Does_not_expire_);
            leaseInDays.IsReadOnly = isUnlimitedDaysAndEmptySlider;

            var model = new NewAppServiceRequestModel
                {
                    AppServiceId = appServiceId,
                    TemplateId = theAppTemplate.VirtualMachineTemplateID,
                    GroupId = groupId,
                    Owner = User.Identity.Name,
                    LeaseDaysRow = leaseInDays,
                    LeaseInDays = (int)leaseInDays.Value.GetValueOrDefault(),
                    ReasonForRequest = string.Format(CultureInfo.CurrentCulture, "Request a new {0} {1}", appService.VirtualMachineTemplate.VirtualMachineTemplateName, ((MachineType)appService.VirtualMachineTemplate.MachineType).GetDisplayString()),
                    RequestInstructions = string.Format(CultureInfo.CurrentCulture, "Request a new {0} {1}", appService.VirtualMachineTemplate.VirtualMachineTemplateName, ((MachineType)appService.VirtualMachineTemplate.MachineType).GetDisplayString()),
                    ComponentMachineTemplateModels = new List<ComponentMachineTemplateModel>(),
                    AppServiceCost = appService.VirtualMachineTemplate.Cost.GetValueOrDefault(),
                    NewAppServiceRequest = newRequestModel,
                    ProvisionInto = RequestedAllocationType.Cheapest
                };


            var index = 0;

            // Set up the component machines as well, although each instance of it won't be available for editing.
            foreach (var component in appService.AppServiceComponentTemplates)
            {
                var appServiceComponentModel = new ComponentMachineTemplateModel 
                {
                    Id = component.Id,
                    Name = component.Name,
                    DisplayIconId = component.VirtualMachineTemplate.DisplayIconId.HasValue ? component.VirtualMachineTemplate.DisplayIconId.Value : DisplayIcon.DefaultIconId, // Default Icon ID
                    MaximumInstances = component.MaximumInstances,
                    MinimumInstances = component.MinimumInstances
                };

                var componentBlueprint = BlueprintService.GetUserBlueprintForTemplateAndGroup(component.VirtualMachineTemplate, groupId, appServiceBlueprint);
                var machineRequest = RequestService.CreateMachineRequest(componentBlueprint, User, true);
                var componentRequest = ConstructNewRequestModel(machineRequest, "ComponentMachineTemplateModels[" + index + "].NewComponentMachineRequest.");
                appServiceComponentModel.NewComponentMachineRequest = componentRequest;

                model.ComponentMachineTemplateModels.Add(appServiceComponentModel);
                index++;
            }

            Session["NewAppServiceRequestModel"] = model;
            return model;
        }

        private void InitializeCustomProperties(NewRequestModel model, MachineRequest machineRequest)
        {
            var customProperties = new EditableCustomPropertiesModel
            {
                CanChangeIsRuntime = false,
                CallbackController = Name,
                CallbackAction = ActionNames.NewRequestCustomPropertiesJson,
                CallbackAddAction = ActionNames.AddNewRequestCustomPropertyJson,
                CallbackEditAction = ActionNames.EditNewRequestCustomPropertyJson,
                CallbackDeleteAction = ActionNames.DeleteNewRequestCustomPropertyJson,
                IsEditableCustomPropertiesReadOnly = false
            };

            var displayableCustomProperties = machineRequest.MachineRequestProperties.Where(
                prop => !prop.PropertyName.StartsWith("__", StringComparison.OrdinalIgnoreCase) && prop.IsRuntime == false);

            foreach (var property in displayableCustomProperties)
            {
                customProperties.EditableCustomProperties.Add(property);
                model.OriginalCustomProperties.Add(property);
            }

            customProperties.EditableCustomPropertiesCallbackParameters.Add("templateId", machineRequest.VirtualMachineTemplate.VirtualMachineTemplateID.ToString());
            customProperties.EditableCustomPropertiesCallbackParameters.Add("groupId", machineRequest.ProvisioningGroup.GroupID.ToString());

            model.NewRequestCustomProperties = customProperties;
        }

        private void InitializeDynamicProperties(NewRequestModel model, MachineRequest machineRequest, string formInputName = "")
        {
            formInputName += "NewRequestDynamicProperties";
            var dynamicProperties = EditableCustomPropertyService.CreateDynamicProperties(machineRequest.MachineRequestProperties);
            
            var dynamicPropertiesModel = new DynamicEditableCustomPropertiesModel(dynamicProperties)
            {
                CallbackRoute = new UrlHelper(Request.RequestContext).Action(ActionNames.UpdateNewRequestDynamicProperties),
                FormInputName = formInputName
            }; 

            model.NewRequestDynamicProperties = dynamicPropertiesModel;
        }

        private NewRequestModel ConstructNewRequestModel(MachineRequest machineRequest, string formInputName)
        {
            var model = new NewRequestModel();

            var amazonRequest = machineRequest as AmazonMachineRequest;

            if (amazonRequest != null)
            {
                var instanceTypes = RequestService.GetAmazonRequestInstanceTypes(amazonRequest) ?? new List<InstanceTypeView>();
                model.AvailableInstanceTypes = instanceTypes.ToList();
            }

            model.MachineRequest = machineRequest;

            var locations = RequestService.GetMachineRequestLocations(machineRequest) ?? new List<string>();
            model.AvailableLocations = locations.ToList();

            InitializeCustomProperties(model, machineRequest);
            InitializeDynamicProperties(model, machineRequest, formInputName);
            InitializeOtherProperties(model);

            return model;
        }
        #endregion

        #region Control Functionality

        private ConfirmUserActionModel<Request> ConstructMachineRequestActionModel(Guid requestId, string userActionId)
        {
            var model = new ConfirmUserActionModel<Request>
            {
                IdExpression = r => r.RequestID,
                DisplayExpression = r => r.VirtualMachine.VirtualMachineExt.MachineName
            };

            if (!string.IsNullOrEmpty(userActionId))
            {
                var request = RequestService.GetPendingRequestById(requestId);

                if (request != null)
                {
                    var items = new List<Request>() { request };
                    model.Items = items;

                    var action = RequestService.IsPendingOwnerApproval(request)
                        ? UserActionService.GetOwnerApprovalRequestUserActions(request).FirstOrDefault(ua => ua.UserActionId == userActionId)
                        : null;

                    if (action != null)
                    {
                        var taskName = UserActionService.GetActionNameFromUserActionId(UserActionType.MachineRequest, userActionId);
                        model.UserActionId = userActionId;
                        model.TaskName = taskName;
                        model.ActionDisplayText = string.Format(CultureInfo.CurrentCulture, Resources.Messages.ConfirmRequestBulkActionInstructions, action.Text);
                        model.IsVolumeDeletionVisible = false;
                    }
                }
            }

            return model;
        }

        #endregion Control Functionality

        private static readonly ActionNamesClass s_actions = new ActionNamesClass();

        [DebuggerNonUserCode]
        [GeneratedCode("T4MVC", "2.0")]
        public class ActionNamesClass
        {
            public readonly string PendingRequests = "PendingRequests";
            public readonly string PendingRequestsJson = "PendingRequestsJson";
            public readonly string PendingRequestDetails = "PendingRequestDetails";
            public readonly string PendingRequestInfo = "PendingRequestInfo";
            public readonly string ReconfigureApprovalInfo = "ReconfigureApprovalInfo";
            public readonly string PendingRequestCompleteDetails = "PendingRequestCompleteDetails";
            public readonly string ApproveReconfigureRequest = "ApproveReconfigureRequest";
            public readonly string RejectReconfigureRequest = "RejectReconfigureRequest";
            public readonly string ConfirmReconfigureApproval = "ConfirmReconfigureApproval";
            public readonly string ReclamationRequests = "ReclamationRequests";
            public readonly string ReclamationRequestsJson = "ReclamationRequestsJson";
            public readonly string ReclamationRequestDetails = "ReclamationRequestDetails";
            public readonly string ReclamationRequestCompleteDetails = "ReclamationRequestCompleteDetails";
            public readonly string ApproveNewMachineRequest = "ApproveNewMachineRequest";
            public readonly string RejectNewMachineRequest = "RejectNewMachineRequest";
            public readonly string ApproveReclamationRequest = "ApproveReclamationRequest";
            public readonly string ApproveReclamationRequestPost = "ApproveReclamationRequest";
            public readonly string RejectReclamationRequest = "RejectReclamationRequest";
            public readonly string NewRequest = "NewRequest";
            public readonly string NewAppServiceRequest = "NewAppServiceRequest";
            public readonly string SelectInstanceType = "SelectInstanceType";
            public readonly string SelectInstanceTypeForComponent = "SelectInstanceTypeForComponent";
            public readonly string NewRequestAmazonNetwork = "NewRequestAmazonNetwork";
            public readonly string NewRequestCustomProperties = "NewRequestCustomProperties";
            public readonly string NewRequestCustomPropertiesJson = "NewRequestCustomPropertiesJson";
            public readonly string AddNewRequestCustomPropertyJson = "AddNewRequestCustomPropertyJson";
            public readonly string EditNewRequestCustomPropertyJson = "EditNewRequestCustomPropertyJson";
            public readonly string DeleteNewRequestCustomPropertyJson = "DeleteNewRequestCustomPropertyJson";
            public readonly string NewAppServiceRequestCustomProperties = "NewAppServiceRequestCustomProperties";
            public readonly string NewAppServiceRequestCustomPropertiesJson = "NewAppServiceRequestCustomPropertiesJson";
            public readonly string AddNewAppServiceRequestCustomPropertyJson = "AddNewAppServiceRequestCustomPropertyJson";
            public readonly string EditNewAppServiceRequestCustomPropertyJson = "EditNewAppServiceRequestCustomPropertyJson";
            public readonly string DeleteNewAppServiceRequestCustomPropertyJson = "DeleteNewAppServiceRequestCustomPropertyJson";
            public readonly string UpdateNewRequestDynamicProperties = "UpdateNewRequestDynamicProperties";
            public readonly string ProcessResult = "ProcessResult";
            public readonly string ProcessAjaxResult = "ProcessAjaxResult";
        }

        [DebuggerNonUserCode]
        [GeneratedCode("T4MVC", "2.0")]
        public class ActionNameConstants
        {
            public const string PendingRequests = "PendingRequests";
            public const string PendingRequestsJson = "PendingRequestsJson";
            public const string PendingRequestDetails = "PendingRequestDetails";
            public const string PendingRequestInfo = "PendingRequestInfo";
            public const string ReconfigureApprovalInfo = "ReconfigureApprovalInfo";
            public const string PendingRequestCompleteDetails = "PendingRequestCompleteDetails";
            public const string ApproveReconfigureRequest = "ApproveReconfigureRequest";
            public const string RejectReconfigureRequest = "RejectReconfigureRequest";
            public const string ConfirmReconfigureApproval = "ConfirmReconfigureApproval";
            public const string ReclamationRequests = "ReclamationRequests";
            public const string ReclamationRequestsJson = "ReclamationRequestsJson";
            public const string ReclamationRequestDetails = "ReclamationRequestDetails";
            public const string ReclamationRequestCompleteDetails = "ReclamationRequestCompleteDetails";
            public const string ApproveNewMachineRequest = "ApproveNewMachineRequest";
            public const string RejectNewMachineRequest = "RejectNewMachineRequest";
            public const string ApproveReclamationRequest = "ApproveReclamationRequest";
            public const string ApproveReclamationRequestPost = "ApproveReclamationRequest";
            public const string RejectReclamationRequest = "RejectReclamationRequest";
            public const string NewRequest = "NewRequest";
            public const string NewAppServiceRequest = "NewAppServiceRequest";
            public const string SelectInstanceType = "SelectInstanceType";
            public const string SelectInstanceTypeForComponent = "SelectInstanceTypeForComponent";
            public const string NewRequestAmazonNetwork = "NewRequestAmazonNetwork";
            public const string NewRequestCustomProperties = "NewRequestCustomProperties";
            public const string NewRequestCustomPropertiesJson = "NewRequestCustomPropertiesJson";
            public const string AddNewRequestCustomPropertyJson = "AddNewRequestCustomPropertyJson";
            public const string EditNewRequestCustomPropertyJson = "EditNewRequestCustomPropertyJson";
            public const string DeleteNewRequestCustomPropertyJson = "DeleteNewRequestCustomPropertyJson";
            public const string NewAppServiceRequestCustomProperties = "NewAppServiceRequestCustomProperties";
            public const string NewAppServiceRequestCustomPropertiesJson = "NewAppServiceRequestCustomPropertiesJson";
            public const string AddNewAppServiceRequestCustomPropertyJson = "AddNewAppServiceRequestCustomPropertyJson";
            public const string EditNewAppServiceRequestCustomPropertyJson = "EditNewAppServiceRequestCustomPropertyJson";
            public const string DeleteNewAppServiceRequestCustomPropertyJson = "DeleteNewAppServiceRequestCustomPropertyJson";
            public const string UpdateNewRequestDynamicProperties = "UpdateNewRequestDynamicProperties";
            public const string ProcessResult = "ProcessResult";
            public const string ProcessAjaxResult = "ProcessAjaxResult";
        }
    }
}
