using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Web.Mvc;
using WellaNor.AmazonWSModel;
using WellaNor.ManagementModel;
using WellaNor.EvteToModel.Common;
using StorageVolume = WellaNor.EvteToModel.Common.StorageVolume;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Services;
using WellaNor.Web.Common.Utilities;
using WellaNor.Web.SelfService.Models;
using WellaNor.Web.SelfService.Services;
using WellaNor.Web.SelfService.Utilities;
using Kendo.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;

namespace WellaNor.Web.SelfService.Controllers
{
    [SiteMapFilter(SiteMapNodeKey = "MyMachines")]
    [Authorize(Roles = "Enumerate Requests, Enumerate Virtual Machines")]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class MachineController : BaseController
    {
        /// <summary>
        /// The controller name
        /// </summary>
        [GeneratedCode("T4MVC", "2.0")]
        public const string NameConst = "Machine";

        /// <summary>
        /// The area name
        /// </summary>
        [GeneratedCode("T4MVC", "2.0")]
        public readonly string Area = "";

        /// <summary>
        /// The controller name
        /// </summary>
        [GeneratedCode("T4MVC", "2.0")]
        public readonly string Name = "Machine";

        /// <summary>
        /// Holds the action names
        /// </summary>
        private static readonly ActionNamesClass s_actions = new ActionNamesClass();

        /// <summary>
        /// Gets or sets a value indicating the Machine Service
        /// </summary>
        protected IMachineService MachineService { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the User Action Service
        /// </summary>
        protected IUserActionService UserActionService { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the Machine Connection Service
        /// </summary>
        protected IMachineConnectionService MachineConnectionService { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the User Service
        /// </summary>
        protected IUserService UserService { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the Cost Profile Service
        /// </summary>
        protected ICostProfileService CostProfileService { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the Editable Custom Property Service
        /// </summary>
        protected IEditableCustomPropertyService EditableCustomPropertyService { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the Request Service
        /// </summary>
        protected IRequestService RequestService { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the User Preferences Service
        /// </summary>
        protected IUserPreferencesService UserPreferencesService { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the Blueprint Service
        /// </summary>
        protected IBlueprintService BlueprintService { get; set; }

        /// <summary>
        /// Gets or sets the AppService service
        /// </summary>
        protected IAppServiceService AppServiceService { get; set; }

        /// <summary>
        /// Holds the Session Key for Confirm Machine Action model
        /// </summary>
        protected const string ConfirmMachineActionModelSessionKey = "WellaNor_ConfirmMachineActionModelSessionKey";

        /// <summary>
        /// Holds the Session Key for the Edit Machine Lease model
        /// </summary>
        protected const string EditMachineLeaseModelSessionKey = "WellaNor_EditMachineLeaseModelSessionKey";

        /// <summary>
        /// Holds the Session Key for the Manage Snapshot Model
        /// </summary>
        protected const string ManageSnapshotModelSessionKey = "WellaNor_ManageSnapshotModelSessionKey";

        /// <summary>
        /// Holds the Session Key for the New Snapshot Model
        /// </summary>
        protected const string NewSnapshotModelSessionKey = "WellaNor_NewSnapshotModelSessionKey";

        /// <summary>
        /// Holds the Session Key for the Console Ticket Model
        /// </summary>
        protected const string ShowConsoleTicketModelSessionKey = "WellaNor_ShowConsoleTicketModelSessionKey";
        
        /// <summary>
        /// Holds the Session Key for the Resolve Reconfigure Machine Model
        /// </summary>
        protected const string ResolveReconfigureMachineModelSessionKey = "WellaNor_ResolveReconfigureMachineModelSessionKey";

        /// <summary>
        /// Initializes a new instance of the <see cref="MachineController"/> class.
        /// </summary>
        /// <param name="d">The dummy parameter</param>
        [GeneratedCode("T4MVC", "2.0")]
        [DebuggerNonUserCode]
        protected MachineController(T4MVC.Dummy d)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MachineController"/> class.
        /// </summary>
        /// <param name="machineService">The machine service</param>
        /// <param name="userActionService">The user action service</param>
        /// <param name="connectionService">The machine connection service</param>
        /// <param name="userService">The User Service</param>
        /// <param name="costProfileService">The Cost Profile Service</param>
        /// <param name="editableCustomPropertyService">The Editable Custom Property Service</param>
        /// <param name="requestService">The Request Service</param>
        /// <param name="blueprintService">The Blueprint Service</param>
        /// <param name="userPreferencesService">The User Preferences Service</param>
        /// <param name="appServiceService">The AppService service</param>
        public MachineController(IMachineService machineService, IUserActionService userActionService, IMachineConnectionService connectionService, IUserService userService, ICostProfileService costProfileService, IEditableCustomPropertyService editableCustomPropertyService, IRequestService requestService, IBlueprintService blueprintService, IUserPreferencesService userPreferencesService, IAppServiceService appServiceService)
        {
            MachineService = machineService;
            UserActionService = userActionService;
            MachineConnectionService = connectionService;
            UserService = userService;
            CostProfileService = costProfileService;
            EditableCustomPropertyService = editableCustomPropertyService;
            RequestService = requestService;
            BlueprintService = blueprintService;
            UserPreferencesService = userPreferencesService;
            AppServiceService = appServiceService;
        }

        /// <summary>
        /// Gets the controller actions
        /// </summary>
        [DebuggerNonUserCode]
        [GeneratedCode("T4MVC", "2.0")]
        public MachineController Actions
        {
            get { return MVCCore.Machine; }
        }

        /// <summary>
        /// Gets the action names
        /// </summary>
        [DebuggerNonUserCode]
        [GeneratedCode("T4MVC", "2.0")]
        public ActionNamesClass ActionNames
        {
            get { return s_actions; }
        }

        #region UserMachines Actions
        /// <summary>
        /// Gets the available user machines
        /// </summary>
        /// <param name="isRunning">The is running</param>
        /// <param name="appServiceId">The AppService id</param>
        /// <returns>An action result</returns>
        public virtual ActionResult UserMachines(bool? isRunning, Guid? appServiceId)
        {
            string viewTitle = Resources.Titles.MyMachines;

            if (appServiceId != null)
            {
                var machine = AppServiceService.GetAppServiceMachine(appServiceId.Value);
                if (machine != null)
                    viewTitle = string.Format(CultureInfo.CurrentCulture, Resources.Titles.AppServiceDetails, machine.VirtualMachineExt.MachineName);
            }

            ViewBag.Title = viewTitle;

            if (isRunning != null)
                ViewBag.IsRunning = isRunning;

            return View();
        }

        /// <summary>
        /// Gets the available user machines in a json object
        /// </summary>
        /// <param name="request">The kendo data source request</param>
        /// <param name="appServiceId">The AppService id</param>
        /// <returns>A json object</returns>
        public virtual ActionResult UserMachinesJson([DataSourceRequest] DataSourceRequest request, Guid? appServiceId)
        {
            var allActions = new List<UserAction>();
            var itemActions = new Dictionary<string, string[]>();
            var virtualMachines = appServiceId.HasValue ? AppServiceService.GetAppServiceComponentMachines(appServiceId.Value)
                : MachineService.GetUserMachines();

            var virtualMachinesViewModel = virtualMachines.Project(
                machine =>
                {
                    var virtualMachine = UserActionService.GetAllowedMachineUserActions(User, machine, false);

                    // This is the keeping out bulk actions mechanism
                    var localActions = virtualMachine.Where(action => !allActions.Contains(action) || !action.AppendItems).ToList();
                    localActions.ForEach(allActions.Add);

                    itemActions[machine.VirtualMachineID.ToString()] =
                        (from a in virtualMachine
                         select a.UserActionId).ToArray();
                    return new MachineViewModel(machine);
                });

            var themachines = virtualMachinesViewModel.ToDataSourceResult(request);
            var data = new
            {
                Machines = themachines,
                ItemActions = itemActions,
                Actions = allActions.OrderBy(ua => ua.GroupIndex).ThenBy(ua => ua.GroupIndex > 0 ? ua.Text : null).ThenBy(ua => ua.Text).ToList()
            };

            return Json(data, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Partial view of User Machine Complete details
        /// </summary>
        /// <param name="machineId">The Machine Id</param>
        /// <returns>A view of the details</returns>
        public virtual ActionResult UserMachineCompleteDetails(Guid? machineId)
        {
            var model = new ItemDetailsModel();

            if (machineId != null)
            {
                var vm = MachineService.GetMachineById(machineId.Value);
                if (vm != null)
                {
                    // get machine details from the User preferences for machine details
                    var machineDetailsPreferences = UserPreferencesService.AvailableMachineDetails.Where(d => d.Selected);
                    foreach (var de in machineDetailsPreferences)
                    {
                        PropertyInfo myfield = vm.GetType().GetProperty(de.Value);
                        string value = myfield.GetValue(vm, null) as string;
                        string text = Resources.Labels.ResourceManager.GetString("MachineDetails_" + de.Value);
                        text = text ?? "{0}";
                        string val = string.Format(CultureInfo.CurrentCulture, text, value ?? string.Empty);
                        model.Details.Add(de.Text, val);
                    }
                }
            }

            return PartialView(MVCCore.Views.Shared.ItemDetails, model);
        }
        #endregion

        #region Expiring Machines Actions
        /// <summary>
        /// The Expiring Machines grid
        /// </summary>
        /// <returns>A view of the Expiring Machines</returns>
        public virtual ActionResult ExpiringMachines()
        {
            return View();
        }

        /// <summary>
        /// Partial view of Machine expirations
        /// </summary>
        /// <param name="request">The kendo request</param>
        /// <returns>A view of the details</returns>
        public virtual ActionResult ExpiringMachinesJson([DataSourceRequest] DataSourceRequest request)
        {
            var virtualMachines = MachineService.GetUserExpiringMachines(90).Project(vm => new MachineViewModel(vm));
            var themachines = virtualMachines.ToDataSourceResult(request);
            return Json(themachines, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Partial view of Machine Details for expirations
        /// </summary>
        /// <param name="machineId">The Machine Id</param>
        /// <returns>A view of the details</returns>
        public virtual ActionResult ExpiringMachineDetails(Guid? machineId)
        {
            var model = new ItemDetailsModel();

            if (machineId != null)
            {
                var vm = MachineService.GetMachineById(machineId.Value);
                if (vm != null)
                {
                    model.Details.Add(Resources.Labels.MachineName, vm.VirtualMachineExt.MachineName);
                    model.Details.Add(Resources.Labels.Expiration, vm.VirtualMachine.Expires.HasValue ? vm.VirtualMachine.Expires.Value.ToString() : string.Empty);
                    model.Details.Add(Resources.Labels.Description, vm.VirtualMachine.Notes);
                    model.Details.Add(Resources.Labels.Template, vm.VirtualMachineExt.BlueprintName);
                    model.Details.Add(Resources.Labels.DateCreated, vm.VirtualMachine.VMCreationDate.HasValue ? vm.VirtualMachine.VMCreationDate.ToString() : string.Empty);

                    var detailsAction = UserActionService.GetGenericMoreDetailsAction();
                    detailsAction.ActionRoute = new UrlHelper(Request.RequestContext).Action(MVCCore.Machine.ActionNames.UserMachineCompleteDetails, MVCCore.Machine.Name, new { machineId });
                    model.MoreDetailsAction = detailsAction;
                }
            }

            return PartialView(MVCCore.Views.Shared.ItemDetails, model);
        }
        #endregion

        /// <summary>
        /// Redirects to the Edit Machine View
        /// </summary>
        /// <param name="itemIds">The selected machine</param>
        /// <returns>An ActionResult which redirects to the Edit Machine view</returns>
        [Authorize(Roles = "Manage Virtual Machine, Manage Enterprise Virtual Machines")]
        public virtual ActionResult ViewProperties(Guid[] itemIds)
        {
            var machineId = itemIds.FirstOrDefault();
            return EditOrViewMachine(machineId);
        }

        /// <summary>
        /// Displays the Edit Physical/Virtual Machine form
        /// </summary>
        /// <param name="itemIds">The item id of the physical/virtual machine</param>
        /// <returns>An ActionResult which returns the Edit Physical/Virtual Machine form</returns>
        [Authorize(Roles = "Manage Virtual Machine, Manage Enterprise Virtual Machines")]
        public virtual ActionResult EditMachine(Guid[] itemIds)
        {
            var machineId = itemIds.FirstOrDefault();
            return EditOrViewMachine(machineId);
        }

        /// <summary>
        /// Saves the physical/virtual machine
        /// </summary>
        /// <param name="model">The EditMachineModel</param>
        /// <param name="storageVolumesModel">The StorageVolumeModel</param>
        /// <returns>Null if users associated with machine saved successfully, otherwise, return the Messages</returns>
        [Authorize(Roles = "Manage Virtual Machine, Manage Enterprise Virtual Machines")]
        [HttpPost]
        public virtual ActionResult EditMachine(
            [SessionModelBinder("WellaNor_EditMachineModel")]
            EditMachineModel model, [SessionModelBinder("WellaNor_EditAmazonStorageModel")] StorageVolumesModel storageVolumesModel)
        {
            IEnumerable<string> messages = null;
            if (model != null)
            {
                var editableCustomProperties = (model.MachineCustomProperties != null) ? model.MachineCustomProperties.EditableCustomProperties : null;
                var hardwareCustomProperties = (model.HardwareCustomProperties != null) ? model.HardwareCustomProperties.EditableCustomProperties : null;

                try
                {
                    if (model.AmazonMachine != null && storageVolumesModel != null)
                    {
                        model.AmazonMachine.Volumes = storageVolumesModel.Volumes;
                    }

                    MachineService.SaveMachine(model.BaseMachine, editableCustomProperties, hardwareCustomProperties, User);
                    
                }
                catch (ServiceValidationException sve)
                {
                    messages = sve.ValidationErrors;
                }
            }
            else
            {
                messages = new[] { Resources.Messages.InvalidRequest };
            }

            return ProcessAjaxResult(messages);
        }
        
        /// <summary>
        /// This action gets called when the cost profile is selected from the list of available cost profiles
        /// </summary>
        /// <param name="model">The Machine Model</param>
        /// <returns>ActionResult with the Cost Profile Fields</returns>
        [Authorize(Roles = "Manage Virtual Machine, Manage Enterprise Virtual Machines")]
        public virtual ActionResult SelectCostProfile([SessionModelBinder("WellaNor_EditMachineModel")] EditMachineModel model)
        {
            if (model != null)
            {
                // Get the current cost profiles
                var physicalMachine = model.CostProfiles;
                var costProfileId = model.SelectedCostProfileId;

                if (physicalMachine != null)
                {
                    // Get the user selected cost profile
                    if (costProfileId != null && costProfileId.Value == default(Guid))
                    {
                        model.Machine.PhysicalMachine.CostProfile = null;
                    }
                    else
                    {
                        var costProfile =
                            physicalMachine.Where(cp => cp != null).FirstOrDefault(p => p.CostProfileID == costProfileId.Value);

                        // Set the user selected cost profile as the selected cost profile
                        model.Machine.PhysicalMachine.CostProfile = costProfile;
                    }
                }
            }

            return PartialView(MVCCore.Views.Machine.EditMachineCostProfileFields, model);
        }

        /// <summary>
        /// Gets the AmazonCloudMachine Load Balancer Details
        /// </summary>
        /// <param name="loadBalancerId">The currently selected load balancer</param>
        /// <param name="amazonInstanceId">The id of the current machine</param>
        /// <returns>ActionResult of BaseMachines on the specific page</returns>
        public virtual ActionResult EditMachineLoadBalancerDetails(int loadBalancerId, int amazonInstanceId)
        {
            var loadBalancer = MachineService.GetLoadBalancerById(loadBalancerId);
            var instance = MachineService.GetLoadBalancerInstanceStateForAmazonInstance(amazonInstanceId);

            var viewModel = new EditMachineLoadBalancerDetailsModel
            {
                LoadBalancer = loadBalancer,
                InstanceState = instance
            };

            return PartialView(viewModel);
        }

        /// <summary>
        /// Gets the AmazonCloudMachine Load Balancers in Json format
        /// </summary>
        /// <param name="request">DataSourceRequest of the Kendo Grid</param>
        /// <param name="model">Machine</param>
        /// <returns>Json of the Load Balancers</returns>
        public virtual ActionResult MachineLoadBalancersJson([DataSourceRequest] DataSourceRequest request, [SessionModelBinder("WellaNor_EditMachineModel")] EditMachineModel model)
        {
            var loadBalancers = model.LoadBalancers;
            bool enabled = model.IsLoadBalancersEditable;

            // return json data
            var data = loadBalancers.Select(lb => new { Id = lb.Id, Name = lb.Name, DNSName = lb.DNSName, IsChecked = model.SelectedLoadBalancerIds.Contains(lb.Id.ToString(CultureInfo.CurrentCulture)), Enabled = enabled }).ToDataSourceResult(request);
            return Json(data, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the Machine Reconfigure page
        /// </summary>
        /// <param name="itemIds">The Item id of the machine to reconfigure</param>
        /// <returns>ActionResult for the Machine Reconfigure page</returns>
        public virtual ActionResult ReconfigureMachine(Guid[] itemIds)
        {
            // reconfigure can only be performed on one machine at a time    
            var itemId = itemIds != null ? itemIds.FirstOrDefault() : Guid.Empty;

            // get the machine
            var machine = MachineService.GetMachineById(itemId);
            var vm = machine.VirtualMachine;

            // get template
            var template = new Blueprint(vm.VirtualMachineTemplate, vm.HostReservation.ProvisioningGroup);

            // get a previous reconfigure request for the machine if there is one
            var reconfigureRequest = MachineService.GetReconfigureRequest(machine);

            ReconfigureMachineModel reconfigureMachineModel = null;

            if (machine != null)
            {
                reconfigureMachineModel = new ReconfigureMachineModel(machine, template, reconfigureRequest, User);

                reconfigureMachineModel.ReconfigureRequestNetworks = machine.Networks.Select(
                    n =>
                        {
                            var network = new NetworkAdapter();
                            network.CopyProperties(n);
                            return network;
                        }).ToList();

                reconfigureMachineModel.AvailableNetworkNames = MachineService.GetAvailableReconfigureNetworkNames(machine);

                // Save the model in session
                Session["WellaNor_ReconfigureMachineModelSessionKey"] = reconfigureMachineModel;
            }

            return PartialView(MVCCore.Views.Machine.ReconfigureMachine, reconfigureMachineModel);
        }

        /// <summary>
        /// Saves the reconfigure information for a machine
        /// </summary>
        /// <param name="model">The ReconfigureMachineModel</param>
        /// <param name="storageVolumesModel">The ReconfigureMachineStorageModel</param>
        /// <returns>Null if the reconfiguration information is saved successfully, otherwise, return the Error Messages</returns>
        [HttpPost]
        public virtual ActionResult ReconfigureMachine(
            [SessionModelBinder("WellaNor_ReconfigureMachineModelSessionKey")]
            ReconfigureMachineModel model, [SessionModelBinder("WellaNor_ReconfigureMachineStorageModelSessionKey")] StorageVolumesModel storageVolumesModel)
        {
            IEnumerable<string> errorMessages = null;

            if (model != null)
            {
                try
                {
                    var reconfigureRequest = model.ReconfigureRequest;
                    var virtualMachine = model.VirtualMachine;

                    if (reconfigureRequest.Schedule != null)
                    {
                        // request and schedule time come in as local time but the service expects it to be universal time
                        reconfigureRequest.Schedule = reconfigureRequest.Schedule.Value.ToUniversalTime();
                    }

                    if (reconfigureRequest != null && virtualMachine != null)
                    {
                        if (storageVolumesModel != null)
                        {
                            UpdateReconfigureStorageVolumes(reconfigureRequest, storageVolumesModel.Volumes);
                        }

                        if (model.ReconfigureRequestNetworks != null)
                        {
                            UpdateReconfigureNetworks(reconfigureRequest, model.ReconfigureRequestNetworks);
                        }

                        MachineService.ReconfigureMachine(virtualMachine, reconfigureRequest);
                    }
                }
                catch (ServiceValidationException sve)
                {
                    errorMessages = sve.ValidationErrors.Select(e => e.Replace("\n", "<br/>").Replace("\t", "&nbsp;&nbsp;&nbsp;"));
                }
            }

            return ProcessAjaxResult(errorMessages);
        }

        /// <summary>
        /// Executes Machine reconfiguration
        /// </summary>
        /// <param name="itemIds">The id of the machine to execute the reconfigure request for</param>
        /// <returns>ActionResult for the reconfigure machine view</returns>
        public virtual ActionResult ExecuteReconfigureMachine(Guid[] itemIds)
        {
            // get the selected machine
            var machines = MachineService.GetMachinesForBulkAction(itemIds);
            var machine = machines.FirstOrDefault();

            var model = new ResolveReconfigureMachineModel(machine, false);

            // set as now
            model.IsNow = true;

            // save to session
            Session[ResolveReconfigureMachineModelSessionKey] = model;

            return PartialView(MVCCore.Views.Machine.ResolveReconfigureMachine, model);
        }

        /// <summary>
        /// Executes Machine reconfigure and applies selected option (now or schedule)
        /// </summary>
        /// <param name="model">The ResolveReconfigureMachineModel machine model</param>
        /// <returns>Returns error message or Json with success</returns>
        [HttpPost]
        public virtual ActionResult ExecuteReconfigureMachine(
            [SessionModelBinder("WellaNor_ResolveReconfigureMachineModelSessionKey")]
            ResolveReconfigureMachineModel model)
        {
            IEnumerable<string> errorMessages = null;

            if (model != null && model.VirtualMachine != null)
            {
                try
                {
                    DateTime? scheduleDate = !model.IsNow ? model.ScheduleDate.Value.ToUniversalTime() : (DateTime?)null;

                    // now or schedule time, which is in local time should be converted to universal time
                    MachineService.ExecuteReconfigureMachine(model.VirtualMachine, scheduleDate);
                }
                catch (ServiceValidationException sve)
                {
                    errorMessages = sve.ValidationErrors;
                }
            }
            else
            {
                errorMessages = new List<string> { Resources.Messages.InvalidRequest };
            }
            return ProcessAjaxResult(errorMessages);
        }

        /// <summary>
        /// Cancels Machine reconfiguration
        /// </summary>
        /// <param name="itemIds">The id of the machine to execute the reconfigure request for</param>
        /// <returns>ActionResult for the reconfigure machine view</returns>
        public virtual ActionResult CancelReconfigureMachine(Guid[] itemIds)
        {
            // get the selected machine
            var machines = MachineService.GetMachinesForBulkAction(itemIds);
            var machine = machines.FirstOrDefault();

            var model = new ResolveReconfigureMachineModel(machine, true);

            // save to session
            Session[ResolveReconfigureMachineModelSessionKey] = model;

            return PartialView(MVCCore.Views.Machine.ResolveReconfigureMachine, model);
        }

        /// <summary>
        /// Cancels Machine reconfiguration
        /// </summary>
        /// <param name="model">The Machine whose reconfiguration is to be canceled</param>
        /// <returns>Returns error message or Json with success</returns>
        [HttpPost]
        public virtual ActionResult CancelReconfigureMachine(
            [SessionModelBinder("WellaNor_ResolveReconfigureMachineModelSessionKey")]
            ResolveReconfigureMachineModel model)
        {
            IEnumerable<string> errorMessages = null;

            if (model != null && model.VirtualMachine != null)
            {
                try
                {
                    MachineService.CancelReconfigureMachine(model.VirtualMachine);
                }
                catch (ServiceValidationException sve)
                {
                    errorMessages = sve.ValidationErrors;
                }
            }
            else
            {
                errorMessages = new List<string> { Resources.Messages.InvalidRequest };
            }
            return ProcessAjaxResult(errorMessages);
        }

        /// <summary>
        /// Gets a json array of machine networks
        /// </summary>
        /// <param name="request">The kendo data request</param>
        /// <param name="model">The reconfigure model containing the networks from the previous reconfigure request</param>
        /// <returns>A json object</returns>
        public virtual ActionResult ReconfigureMachineNetworksJson([DataSourceRequest] DataSourceRequest request, [SessionModelBinder("WellaNor_ReconfigureMachineModelSessionKey")]
            ReconfigureMachineModel model)
        {
            var machineNetworks = model != null ? model.ReconfigureRequestNetworks : new Collection<NetworkAdapter>();
            var machineNetworksViewModel = machineNetworks.Select((net, index) => new ReconfigureNetworkModel(net, index + 1));

            return Json(machineNetworksViewModel.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        #region Reconfigure Network Actions
        /// <summary>
        /// Adds a Reconfigure Network
        /// </summary>
        /// <param name="model">The machine network model</param>
        /// <param name="request">The kendo data source request</param>
        /// <param name="network">The network to add</param>
        /// <returns>A Json object containing the model's validation result.</returns>
        public virtual ActionResult AddReconfigureNetworkJson([SessionModelBinder("WellaNor_ReconfigureMachineModelSessionKey")]
            ReconfigureMachineModel model, [DataSourceRequest] DataSourceRequest request, ReconfigureNetworkModel network)
        {
            var machineNetworks = model.ReconfigureRequestNetworks;

            ValidateReconfigureNetwork(model, network);

            if (machineNetworks != null && ModelState.IsValid)
            {
                machineNetworks.Add(network.ToNetworkAdapter());
            }

            return Json(new[] { network }.ToDataSourceResult(request, ModelState));
        }

        /// <summary>
        /// Edits an existing reconfigure network
        /// </summary>
        /// <param name="model">The machine network model</param>
        /// <param name="request">The kendo data source request</param>
        /// <param name="network">The networkent network</param>
        /// <returns>A Json object that contains the updated network</returns>
        public virtual ActionResult EditReconfigureNetworkJson([SessionModelBinder("WellaNor_ReconfigureMachineModelSessionKey")]
            ReconfigureMachineModel model, [DataSourceRequest] DataSourceRequest request, ReconfigureNetworkModel network)
        {
            var currentNetworks = model.ReconfigureRequestNetworks;

            ValidateReconfigureNetwork(model, network);

            var net = currentNetworks.FirstOrDefault(n => ((object)n).GetHashCode() == network.Id);

            if (net != null && ModelState.IsValid)
            {
                net.NetworkName = network.Name;
                net.MacAddress = network.Address;
            }

            return Json(new[] { network }.ToDataSourceResult(request, ModelState));
        }

        /// <summary>
        /// Deletes a reconfigure machine network
        /// </summary>
        /// <param name="model">The machine network model</param>
        /// <param name="request">The kendo datasource request</param>
        /// <param name="network">The network to delete</param>
        /// <returns>An empty Json object</returns>
        public virtual ActionResult DeleteReconfigureNetworkJson([SessionModelBinder("WellaNor_ReconfigureMachineModelSessionKey")]
            ReconfigureMachineModel model, [DataSourceRequest] DataSourceRequest request, ReconfigureNetworkModel network)
        {
            var netList = model.ReconfigureRequestNetworks;
            if (netList != null && network != null)
            {
                var net = netList.FirstOrDefault(n => ((object)n).GetHashCode() == network.Id);
                if (net != null)
                {
                    netList.Remove(net);
                }
            }

            return Json(ModelState.ToDataSourceResult());
        }
        #endregion

        #region Lease Actions
        /// <summary>
        /// Displays the Change Lease form
        /// </summary>
        /// <param name="itemIds">The selected machine ids</param>
        /// <returns>An action result</returns>
        [Authorize(Roles = "Request Lease Extension")]
        public virtual ActionResult ChangeLease(Guid[] itemIds)
        {
            return EditMachineLease(itemIds, true);
        }

        /// <summary>
        /// Changes the lease of the selected machines
        /// </summary>
        /// <param name="model">The Edit Machine Lease model</param>
        /// <returns>Returns error message or Json with success</returns>
        [Authorize(Roles = "Request Lease Extension")]
        [ExportModelStateToTempData]
        [HttpPost]
        public virtual ActionResult ChangeLease([SessionModelBinder("WellaNor_EditMachineLeaseModelSessionKey")] EditMachineLeaseModel model)
        {
            IEnumerable<string> errorMessages = null;

            if (model != null && model.SelectedMachines != null)
            {
                try
                {
                    foreach (var machine in model.SelectedMachines)
                    {
                        var machineId = machine.VirtualMachine.VirtualMachineID;
                        MachineService.ChangeLease(machineId, GetNewExpirationDateTime(model));
                    }
                }
                catch (ServiceValidationException sve)
                {
                    errorMessages = sve.ValidationErrors;
                }
            }
            else
            {
                errorMessages = new List<string> { Resources.Messages.InvalidRequest };
            }

            return ProcessAjaxResult(errorMessages);
        }

        /// <summary>
        /// Displays the Request Lease Extension form
        /// </summary>
        /// <param name="itemIds">The selected machine ids</param>
        /// <returns>An action result</returns>
        [Authorize(Roles = "Request Lease Extension")]
        public virtual ActionResult RequestLeaseExtension(Guid[] itemIds)
        {
            return EditMachineLease(itemIds, false);
        }

        /// <summary>
        /// Submits a lease extension request for the selected machine
        /// </summary>
        /// <param name="model">The Edit Machine Lease model</param>
        /// <returns>Returns error message or Json with success</returns>
        [HttpPost]
        [Authorize(Roles = "Request Lease Extension")]
        public virtual ActionResult RequestLeaseExtension([SessionModelBinder("WellaNor_EditMachineLeaseModelSessionKey")] EditMachineLeaseModel model)
        {
            IEnumerable<string> errorMessages = null;

            if (model != null && model.Machine != null)
            {
                if (model.IsReasonVisible && string.IsNullOrWhiteSpace(model.Reason))
                {
                    errorMessages = new[] { string.Format(CultureInfo.CurrentCulture, Resources.Messages.RequiredFieldFormatted, Resources.Labels.ReasonForRequest) };
                }
                else
                {
                    try
                    {
                        var machineId = model.Machine.VirtualMachine.VirtualMachineID;
                        var machine = MachineService.GetMachineById(machineId);
                        RequestService.SubmitLeaseExtensionRequest(machine.VirtualMachine, GetNewExpirationDateTime(model), model.Reason);
                    }
                    catch (ServiceValidationException sve)
                    {
                        errorMessages = sve.ValidationErrors;
                    }
                }
            }
            else
            {
                errorMessages = new List<string> { Resources.Messages.InvalidRequest };
            }

            return ProcessAjaxResult(errorMessages);
        }
        #endregion

        #region Snapshot Actions
        /// <summary>
        /// Displays the Manage Snapshots form
        /// </summary>
        /// <param name="itemIds">The selected machine ids</param>
        /// <param name="selectedSnapshotId">The selected snapshot id</param>
        /// <returns>An action result</returns>
        [Authorize(Roles = "Manage Virtual Machine, Manage Enterprise Virtual Machines")]
        public virtual ActionResult ManageSnapshots(Guid[] itemIds, int? selectedSnapshotId)
        {
            var machine = MachineService.GetMachineWithSnapshots(itemIds.FirstOrDefault());
            var isOperationInProgress = machine != null && MachineService.IsSnapshotOperationInProgress(machine);

            var model = new ManageSnapshotsModel
            {
                Machine = machine,
                IsSnapshotOperationInProgress = isOperationInProgress
            };

            model.SelectedSnapshotId = selectedSnapshotId.HasValue ? selectedSnapshotId.Value : (model.CurrentSnapshot != null ? model.CurrentSnapshot.Id : 0);

            // save to session
            Session[ManageSnapshotModelSessionKey] = model;

            return PartialView(MVCCore.Views.Machine.ManageSnapshots, model);
        }

        /// <summary>
        /// Applies the selected snapshot to the machine
        /// </summary>
        /// <param name="model">The Manage Snapshots model</param>
        /// <returns>The Manage Snapshots form</returns>
        [Authorize(Roles = "Manage Virtual Machine, Manage Enterprise Virtual Machines")]
        [HttpPost]
        public virtual ActionResult ApplySnapshot([SessionModelBinder("WellaNor_ManageSnapshotModelSessionKey")] ManageSnapshotsModel model)
        {
            var machineId = Guid.Empty;
            int? selectedSnapshotId = null;

            if (model != null)
            {
                var machine = model.Machine;
                var snapshot = model.SelectedSnapshot;
                selectedSnapshotId = model.SelectedSnapshotId;

                if (machine != null && snapshot != null)
                {
                    machineId = machine.VirtualMachine.VirtualMachineID;
                    MachineService.ApplyMachineSnapshot(machine, snapshot);
                }
            }

            return ManageSnapshots(new[] { machineId }, selectedSnapshotId);
        }

        /// <summary>
        /// Deletes the selected snapshot of the machine
        /// </summary>
        /// <param name="model">The Manage Snapshots model</param>
        /// <returns>The Manage Snapshots form</returns>
        [Authorize(Roles = "Manage Virtual Machine, Manage Enterprise Virtual Machines")]
        [HttpPost]
        public virtual ActionResult DeleteSnapshot([SessionModelBinder("WellaNor_ManageSnapshotModelSessionKey")] ManageSnapshotsModel model)
        {
            var machineId = Guid.Empty;
            int? selectedSnapshotId = null;

            if (model != null)
            {
                var machine = model.Machine;
                var snapshot = model.SelectedSnapshot;
                selectedSnapshotId = model.SelectedSnapshotId;

                if (machine != null && snapshot != null)
                {
                    machineId = machine.VirtualMachine.VirtualMachineID;
                    MachineService.DeleteMachineSnapshot(machine, snapshot);
                }
            }

            return ManageSnapshots(new[] { machineId }, selectedSnapshotId);
        }

        /// <summary>
        /// Displays the New Snapshot form
        /// </summary>
        /// <param name="itemIds">The selected machine ids</param>
        /// <returns>An action result</returns>
        [Authorize(Roles = "Manage Virtual Machine, Manage Enterprise Virtual Machines")]
        public virtual ActionResult NewSnapshot(Guid[] itemIds)
        {
            var machine = MachineService.GetMachineWithSnapshots(itemIds.FirstOrDefault());
            var isOperationInProgress = MachineService.IsSnapshotOperationInProgress(machine);
            var snapshot = new VMSnapshot();

            if (machine != null && machine.VirtualMachine != null)
            {
                var vm = machine.VirtualMachine;
                snapshot.VirtualMachine = vm;
                snapshot.Name = string.Format(CultureInfo.CurrentCulture, "{0} ({1})", vm.VirtualMachineName, DateTime.Now.ToString("g", CultureInfo.CurrentCulture).Replace('/', '-'));
            }

            var model = new NewSnapshotModel
            {
                Snapshot = snapshot,
                IsSnapshotOperationInProgress = isOperationInProgress
            };

            // save to session
            Session[NewSnapshotModelSessionKey] = model;

            return PartialView(MVCCore.Views.Machine.NewSnapshot, model);
        }

        /// <summary>
        /// Creates a new snapshot of the machine
        /// </summary>
        /// <param name="model">The New Snapshot model</param>
        /// <returns>Returns error message or Json with success</returns>
        [HttpPost]
        [Authorize(Roles = "Manage Virtual Machine, Manage Enterprise Virtual Machines")]
        public virtual ActionResult NewSnapshot([SessionModelBinder("WellaNor_NewSnapshotModelSessionKey")] NewSnapshotModel model)
        {
            IEnumerable<string> errorMessages = null;

            if (model != null && model.Snapshot != null)
            {
                try
                {
                    var operationId = MachineService.CreateMachineSnapshot(model.Snapshot);
                    model.CreateSnapshotOperationId = operationId;
                }
                catch (ServiceValidationException sve)
                {
                    errorMessages = sve.ValidationErrors;
                }
            }

            return ProcessAjaxResult(errorMessages);
        }

        /// <summary>
        /// Gets the progress of the snapshot creation
        /// </summary>
        /// <param name="model">The New Snapshot model</param>
        /// <returns>A Json object containing the status</returns>
        [Authorize(Roles = "Manage Virtual Machine, Manage Enterprise Virtual Machines")]
        public virtual ActionResult UpdateSnapshotOperationProgress([SessionModelBinder("WellaNor_NewSnapshotModelSessionKey")] NewSnapshotModel model)
        {
            var status = CreationStatus.Failed;

            if (model != null)
            {
                var snapshot = model.Snapshot;
                var operationId = model.CreateSnapshotOperationId;
                if (snapshot != null && operationId.HasValue)
                {
                    status = MachineService.GetCreateMachineSnapshotStatus(snapshot, operationId.Value);
                }
            }

            string result;
            switch (status)
            {
                case CreationStatus.Success:
                    result = Resources.Messages.CreatingSnapshotFinished;
                    break;
                case CreationStatus.InProgress:
                    result = status.ToString();
                    break;
                default:
                    result = Resources.Messages.CreatingSnapshotFailed;
                    break;
            }

            return Json(result);
        }
        #endregion

        #region Console Ticket Actions
        /// <summary>
        /// Displays the Console Ticket form
        /// </summary>
        /// <param name="itemIds">The selected machine ids</param>
        /// <returns>An action result</returns>
        [Authorize(Roles = "Manage Virtual Machine, Manage Enterprise Virtual Machines")]
        public virtual ActionResult ShowConsoleTicket(Guid[] itemIds)
        {
            var machine = MachineService.GetMachineById(itemIds.FirstOrDefault());
            var isOperationInProgress = MachineService.IsConsoleTicketRequestOperationInProgress(machine);

            var model = new ShowConsoleTicketModel
            {
                Machine = machine.VirtualMachine,
                IsRequestOperationInProgress = isOperationInProgress
            };

            // save to session
            Session[ShowConsoleTicketModelSessionKey] = model;

            return PartialView(MVCCore.Views.Machine.ShowConsoleTicket, model);
        }

        /// <summary>
        /// Requests a console ticket for the machine
        /// </summary>
        /// <param name="model">The Console Ticket model</param>
        /// <returns>Returns error message or Json with success</returns>
        [HttpPost]
        [Authorize(Roles = "Manage Virtual Machine, Manage Enterprise Virtual Machines")]
        public virtual ActionResult ShowConsoleTicket([SessionModelBinder("WellaNor_ShowConsoleTicketModelSessionKey")] ShowConsoleTicketModel model)
        {
            IEnumerable<string> errorMessages = null;

            if (model != null)
            {
                try
                {
                    var operationId = MachineService.RequestConsoleTicket(model.Machine);
                    model.RequestOperationId = operationId;
                }
                catch (ServiceValidationException sve)
                {
                    errorMessages = sve.ValidationErrors;
                }
            }

            return ProcessAjaxResult(errorMessages);
        }

        /// <summary>
        /// Gets the progress of the console ticket request
        /// </summary>
        /// <param name="model">The Console Ticket model</param>
        /// <returns>A Json object containing the status</returns>
        [Authorize(Roles = "Manage Virtual Machine, Manage Enterprise Virtual Machines")]
        public virtual ActionResult UpdateConsoleTicketRequestOperationProgress([SessionModelBinder("WellaNor_ShowConsoleTicketModelSessionKey")] ShowConsoleTicketModel model)
        {
            var status = CreationStatus.Failed;

            if (model != null)
            {
                var operationId = model.RequestOperationId;
                if (operationId.HasValue)
                {
                    status = MachineService.GetConsoleTicketRequestStatus(operationId.Value);
                }
            }

            string result;
            switch (status)
            {
                case CreationStatus.Success:
                    result = Resources.Messages.CreatingSnapshotFinished;
                    break;
                case CreationStatus.InProgress:
                    result = status.ToString();
                    break;
                default:
                    result = Resources.Messages.CreatingSnapshotFailed;
                    break;
            }

            return Json(result);
        }
        #endregion

        #region Machine Actions
        /// <summary>
        /// Displays the confirmation form for a machine action
        /// </summary>
        /// <param name="itemIds">The selected machine ids</param>
        /// <param name="userActionId">The user action id</param>
        /// <returns>An action result</returns>
        [Authorize(Roles = "Manage Virtual Machine, Request New Virtual Machine, Manage Enterprise Virtual Machines")]
        public virtual ActionResult ConfirmMachineAction(Guid[] itemIds, string userActionId)
        {
            var model = new ConfirmUserActionModel<BaseMachine>
            {
                IdExpression = m => m.VirtualMachine.VirtualMachineID,
                DisplayExpression = m => m.VirtualMachine.VirtualMachineName
            };

            if (!string.IsNullOrEmpty(userActionId))
            {
                var machines = MachineService.GetMachinesForBulkAction(itemIds);
                if (machines != null && machines.Any())
                {
                    model.Items = machines;
                    var virtualMachine = machines.First().VirtualMachine;
                    var userAction = UserActionService.GetMachineUserAction(userActionId, virtualMachine);
                    if (userAction != null)
                    {
                        var taskName = UserActionService.GetTaskForMachineUserAction(userActionId, virtualMachine);
                        model.UserActionId = userActionId;
                        model.TaskName = taskName;
                        model.ActionDisplayText = string.Format(CultureInfo.CurrentCulture, Resources.Messages.ConfirmMachineBulkActionInstructions, userAction.Text);
                        model.IsVolumeDeletionVisible = false;

                        if (model.TaskName.Equals("Destroy"))
                        {
                            // check the component machines for attached volumes
                            model.IsVolumeDeletionVisible = machines.Any(m =>
                            {
                                var componentIds = m.VirtualMachine.Components.Where(c => c.VirtualMachine.MachineType == 2).Select(c => c.VirtualMachine.VirtualMachineID);
                                var components = MachineService.GetMachinesForBulkAction(componentIds);
                                return components.Any(c =>
                                {
                                    var amazonMachine = c as AmazonCloudMachine;
                                    return amazonMachine != null && amazonMachine.Volumes != null && amazonMachine.Volumes.Any();
                                });
                            });

                            // check the machines themselves for attached volumes
                            if (!model.IsVolumeDeletionVisible)
                            {
                                model.IsVolumeDeletionVisible = machines.Any(m =>
                                {
                                    var amazonMachine = m as AmazonCloudMachine;
                                    return amazonMachine != null && amazonMachine.Volumes != null && amazonMachine.Volumes.Any();
                                });
                            }
                        }
                    }
                }
            }

            // save to session
            if (Session != null)
            {
                Session[ConfirmMachineActionModelSessionKey] = model;
            }

            return PartialView(MVCCore.Views.Shared.ConfirmUserAction, model);
        }

        /// <summary>
        /// Executes the confirmed machine action
        /// </summary>
        /// <param name="model">The Confirm User Action model</param>
        /// <returns>Returns error message or Json with success</returns>
        [HttpPost]
        [Authorize(Roles = "Manage Virtual Machine, Request New Virtual Machine, Manage Enterprise Virtual Machines")]
        public virtual ActionResult ConfirmMachineAction([SessionModelBinder("WellaNor_ConfirmMachineActionModelSessionKey")] ConfirmUserActionModel<BaseMachine> model)
        {
            IEnumerable<string> errorMessages = null;

            if (model != null)
            {
                var selectedMachines = model.SelectedItems;
                if (selectedMachines != null && selectedMachines.Any())
                {
                    var userActionType = UserActionService.GetMachineUserActionType(model.UserActionId);
                    try
                    {
                        var taskName = model.TaskName;
                        if (UserActionService.IsDestroyTask(taskName))
                        {
                            MachineService.DestroyMachines(selectedMachines, taskName, model.DeleteVolumes);
                        }
                        else if (userActionType == UserActionType.WorkflowEvent)
                        {
                            MachineService.DoMachineWorkflowEvent(selectedMachines.Select(m => m.VirtualMachine.VirtualMachineID), model.TaskName, null);
                        }
                        else if (userActionType == UserActionType.MachineOperation)
                        {
                            MachineService.DoMachineOperation(selectedMachines.Select(m => m.VirtualMachine.VirtualMachineID), model.TaskName);
                        }
                    }
                    catch (ServiceValidationException sve)
                    {
                        errorMessages = sve.ValidationErrors;
                    }
                }
            }
            else
            {
                errorMessages = new List<string> { Resources.Messages.InvalidRequest };
            }

            return ProcessAjaxResult(errorMessages);
        }
        #endregion

        #region Connection Actions
        /// <summary>
        /// Downloads an RDP connection file for the machine
        /// </summary>
        /// <param name="itemIds">The selected machine ids</param>
        /// <returns>The RDP file</returns>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Rdp")]
        [Authorize(Roles = "Manage Virtual Machine, Manage Enterprise Virtual Machines")]
        public virtual ActionResult ConnectViaRdp(Guid[] itemIds)
        {
            var machine = MachineService.GetMachineById(itemIds.FirstOrDefault());
            var vm = machine.VirtualMachine;
            return FileStream(vm, MachineConnectionService.GetRdpConnection(vm, User), "application/rdp", ".rdp");
        }

        /// <summary>
        /// Downloads an ICA connection file for the machine
        /// </summary>
        /// <param name="itemIds">The selected machine ids</param>
        /// <returns>The ICA file</returns>
        [Authorize(Roles = "Manage Virtual Machine, Manage Enterprise Virtual Machines")]
        public virtual ActionResult ConnectViaIca(Guid[] itemIds)
        {
            var machine = MachineService.GetMachineById(itemIds.FirstOrDefault());
            return FileStream(machine.VirtualMachine, MachineConnectionService.GetIcaConnection(machine.VirtualMachine, User), "application/x-ica", ".ica");
        }

        /// <summary>
        /// Redirects to the VDI connection of the machine
        /// </summary>
        /// <param name="itemIds">The selected machine ids</param>
        /// <returns>A redirect to the VDI connection</returns>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Vdi")]
        [Authorize(Roles = "Manage Virtual Machine, Manage Enterprise Virtual Machines")]
        public virtual ActionResult ConnectToVdi(Guid[] itemIds)
        {
            var machine = MachineService.GetMachineById(itemIds.FirstOrDefault());
            return Redirect(MachineConnectionService.GetVdiConnection(machine.VirtualMachine));
        }

        /// <summary>
        /// Displays the VMRC console for the machine
        /// </summary>
        /// <param name="itemIds">The selected machine ids</param>
        /// <returns>The VMRC console view, or an error view if the ticket could not be acquired</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Vmrc")]
        [Authorize(Roles = "Manage Virtual Machine, Manage Enterprise Virtual Machines")]
        public virtual ActionResult ConnectViaVmrc(Guid[] itemIds)
        {
            var machine = MachineService.GetMachineById(itemIds.FirstOrDefault());
            string ticket;

            try
            {
                var endpoint = machine.VirtualMachine.Host.ManagementEndpoint;
                ticket = VcloudHelper.GetTicket(
                    endpoint.ManagementUri,
                    endpoint.Credential.UserName,
                    WellaNor.Common.Utils.ScramblerHelpers.Unscramble(endpoint.Credential.Password),
                    WellaNor.VCloudModel.VCloudModelHelpers.GetEndpointOrganization(endpoint),
                    machine.VirtualMachine.ParentVirtualMachine.VMUniqueID,
                    machine.VirtualMachine.VMUniqueID);
            }
            catch (Exception ex)
            {
                LoggingService.LogException(ex);
                var errorModel = new ErrorModel
                {
                    Title = Resources.Titles.MachineController_ConnectViaVmrc_Unable_to_Connect,
                    Message = Resources.Messages.MachineController_ConnectViaVmrc_Unable_to_connect_via_VMRC_,
                    Resolution = Resources.Messages.MachineController_ConnectViaVmrc_Make_sure_the_machine_is_powered_on__and_connected_to_the_network_,
                    ErrorCode = Resources.Messages.MachineController_ConnectViaVmrc_CONNECT_ERROR
                };
                return View(MVCCore.Views.Shared.Error, errorModel);
            }

            ViewBag.Installer = VcloudHelper.GetInstallerAddress(machine.VirtualMachine);
            ViewBag.MksTicket = ticket;

            return View(MVCCore.Views.Shared.VmrcConsole);
        }

        /// <summary>
        /// Downloads a calendar reminder of the machine expiration
        /// </summary>
        /// <param name="itemIds">The selected machine ids</param>
        /// <returns>The calendar file</returns>
        [Authorize(Roles = "Manage Virtual Machine")]
        public virtual ActionResult ExpirationReminder(Guid[] itemIds)
        {
            var machine = MachineService.GetMachineById(itemIds.FirstOrDefault());
            return FileStream(machine.VirtualMachine, MachineService.GetExpirationReminder(machine.VirtualMachine), "text/calendar", ".ics");
        }

        /// <summary>
        /// Downloads the certificate of the machine
        /// </summary>
        /// <param name="itemIds">The selected machine ids</param>
        /// <returns>The certificate file</returns>
        [Authorize(Roles = "Manage Virtual Machine, Manage Enterprise Virtual Machines")]
        public virtual ActionResult ExportCertificate(Guid[] itemIds)
        {
            var machine = MachineService.GetMachineById(itemIds.FirstOrDefault());
            return FileStream(machine.VirtualMachine, MachineService.ExportCertificate(machine.VirtualMachine), "text/pem", ".pem");
        }
        #endregion

        #region Editable Custom Properties
        /// <summary>
        /// Loads the Machine Custom Properties Partial View
        /// </summary>
        /// <param name="model">The machine whose data appears on the machine properties UI</param>
        /// <returns>The Machine Custom Properties Partial View</returns>
        [Authorize(Roles = "Manage Virtual Machine, Manage Enterprise Virtual Machines")]
        public virtual ActionResult MachineCustomProperties([SessionModelBinder("WellaNor_EditMachineModel")] EditMachineModel model)
        {
            EditableCustomPropertiesModel customPropertiesModel = null;
            if (model != null)
            {
                customPropertiesModel = model.MachineCustomProperties;
            }

            return PartialView(MVCCore.Views.Shared.EditableCustomProperties, customPropertiesModel);
        }

        /// <summary>
        /// Gets the Machine Editable Custom Properties
        /// </summary>
        /// <param name="request">The kendo datasource request</param>
        /// <param name="model">The machine's Editable Custom Properties</param>
        /// <returns>A Json object representing the Machine's Machine Editable Custom Properties</returns>
        public virtual ActionResult MachineCustomPropertiesJson([DataSourceRequest] DataSourceRequest request, [SessionModelBinder("WellaNor_EditMachineModel")] EditMachineModel model)
        {
            var customPropertiesList = (model != null && model.MachineCustomProperties != null && model.MachineCustomProperties.EditableCustomProperties != null) ? model.MachineCustomProperties.EditableCustomProperties : new List<EditableCustomProperty>();
            var customProperties = customPropertiesList.ToDataSourceResult(request);
            return Json(customProperties, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Adds a Machine Editable Custom Property
        /// </summary>
        /// <param name="model">The machine</param>
        /// <param name="request">The kendo datasource request</param>
        /// <param name="editableCustomProperty">The Machine Editable Custom Property to add</param>
        /// <returns>A Json object containing the Machine Editable Custom Property.</returns>
        public virtual ActionResult AddMachineCustomPropertyJson([SessionModelBinder("WellaNor_EditMachineModel")] EditMachineModel model, [DataSourceRequest] DataSourceRequest request, EditableCustomProperty editableCustomProperty)
        {
            var customProperties = model.MachineCustomProperties.EditableCustomProperties;
            try
            {
                EditableCustomPropertyService.AddEditableCustomProperty(customProperties, editableCustomProperty);
            }
            catch (ServiceValidationException sve)
            {
                sve.ValidationErrors.ToList().ForEach(error => ModelState.AddModelError(string.Empty, error));
            }

            return Json(new[] { editableCustomProperty }.ToDataSourceResult(request, ModelState));
        }

        /// <summary>
        /// Edits an existing Machine Editable Custom Property
        /// </summary>
        /// <param name="model">The machine</param>
        /// <param name="request">The kendo datasource request</param>
        /// <param name="editableCustomProperty">The Machine Editable Custom Property to edit</param>
        /// <returns>A Json object containing the Machine Editable Custom Property.</returns>
        public virtual ActionResult EditMachineCustomPropertyJson([SessionModelBinder("WellaNor_EditMachineModel")] EditMachineModel model, [DataSourceRequest] DataSourceRequest request, EditableCustomProperty editableCustomProperty)
        {
            var customProperties = model.MachineCustomProperties.EditableCustomProperties;
            try
            {
                EditableCustomPropertyService.EditEditableCustomProperty(customProperties, editableCustomProperty);
            }
            catch (ServiceValidationException sve)
            {
                sve.ValidationErrors.ToList().ForEach(error => ModelState.AddModelError(string.Empty, error));
            }

            return Json(new[] { editableCustomProperty }.ToDataSourceResult(request, ModelState));
        }

        /// <summary>
        /// Deletes a Machine Editable Custom Property
        /// </summary>
        /// <param name="model">The machine</param>
        /// <param name="request">The kendo datasource request</param>
        /// <param name="editableCustomProperty">The Machine Editable Custom Property to delete</param>
        /// <returns>An empty Json object</returns>
        public virtual ActionResult DeleteMachineCustomPropertyJson([SessionModelBinder("WellaNor_EditMachineModel")] EditMachineModel model, [DataSourceRequest] DataSourceRequest request, EditableCustomProperty editableCustomProperty)
        {
            var customProperties = model.MachineCustomProperties.EditableCustomProperties;
            try
            {
                EditableCustomPropertyService.DeleteEditableCustomProperty(customProperties, editableCustomProperty);
            }
            catch (ServiceValidationException sve)
            {
                sve.ValidationErrors.ToList().ForEach(error => ModelState.AddModelError(string.Empty, error));
            }

            return Json(ModelState.ToDataSourceResult());
        }

        /// <summary>
        /// Loads the Machine Hardware Custom Properties Partial View
        /// </summary>
        /// <param name="model">The machine whose data appears on the hardware properties UI</param>
        /// <returns>The Machine Hardware Custom Properties Partial View</returns>
        [Authorize(Roles = "Manage Virtual Machine, Manage Enterprise Virtual Machines")]
        public virtual ActionResult HardwareCustomProperties([SessionModelBinder("WellaNor_EditMachineModel")] EditMachineModel model)
        {
            EditableCustomPropertiesModel customPropertiesModel = null;
            if (model != null)
            {
                customPropertiesModel = model.HardwareCustomProperties;
            }

            return PartialView(MVCCore.Views.Shared.EditableCustomProperties, customPropertiesModel);
        }

        /// <summary>
        /// Gets the Machine Hardware Custom Properties
        /// </summary>
        /// <param name="request">The kendo datasource request</param>
        /// <param name="model">The machine's hardware Editable Custom Properties</param>
        /// <returns>A Json object representing the Machine's Machine Hardware Custom Properties</returns>
        public virtual ActionResult HardwareCustomPropertiesJson([DataSourceRequest] DataSourceRequest request, [SessionModelBinder("WellaNor_EditMachineModel")] EditMachineModel model)
        {
            var customPropertiesList = (model != null && model.HardwareCustomProperties != null && model.HardwareCustomProperties.EditableCustomProperties != null) ? model.HardwareCustomProperties.EditableCustomProperties : new List<EditableCustomProperty>();
            var customProperties = customPropertiesList.ToDataSourceResult(request);
            return Json(customProperties, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Adds a Machine Hardware Custom Property
        /// </summary>
        /// <param name="model">The machine</param>
        /// <param name="request">The kendo datasource request</param>
        /// <param name="editableCustomProperty">The Machine Hardware Custom Property to add</param>
        /// <returns>A Json object containing the Machine Hardware Custom Property.</returns>
        public virtual ActionResult AddHardwareCustomPropertyJson([SessionModelBinder("WellaNor_EditMachineModel")] EditMachineModel model, [DataSourceRequest] DataSourceRequest request, EditableCustomProperty editableCustomProperty)
        {
            var customProperties = model.HardwareCustomProperties.EditableCustomProperties;
            try
            {
                EditableCustomPropertyService.AddEditableCustomProperty(customProperties, editableCustomProperty);
            }
            catch (ServiceValidationException sve)
            {
                sve.ValidationErrors.ToList().ForEach(error => ModelState.AddModelError(string.Empty, error));
            }

            return Json(new[] { editableCustomProperty }.ToDataSourceResult(request, ModelState));
        }

        /// <summary>
        /// Edits an existing Machine Hardware Custom Property
        /// </summary>
        /// <param name="model">The machine</param>
        /// <param name="request">The kendo datasource request</param>
        /// <param name="editableCustomProperty">The Machine Hardware Custom Property to edit</param>
        /// <returns>A Json object containing the Machine Hardware Custom Property.</returns>
        public virtual ActionResult EditHardwareCustomPropertyJson([SessionModelBinder("WellaNor_EditMachineModel")] EditMachineModel model, [DataSourceRequest] DataSourceRequest request, EditableCustomProperty editableCustomProperty)
        {
            var customProperties = model.HardwareCustomProperties.EditableCustomProperties;
            try
            {
                EditableCustomPropertyService.EditEditableCustomProperty(customProperties, editableCustomProperty);
            }
            catch (ServiceValidationException sve)
            {
                sve.ValidationErrors.ToList().ForEach(error => ModelState.AddModelError(string.Empty, error));
            }

            return Json(new[] { editableCustomProperty }.ToDataSourceResult(request, ModelState));
        }

        /// <summary>
        /// Deletes a Machine Hardware Custom Property
        /// </summary>
        /// <param name="model">The machine</param>
        /// <param name="request">The kendo datasource request</param>
        /// <param name="editableCustomProperty">The Machine Hardware Custom Property to delete</param>
        /// <returns>An empty Json object</returns>
        public virtual ActionResult DeleteHardwareCustomPropertyJson([SessionModelBinder("WellaNor_EditMachineModel")] EditMachineModel model, [DataSourceRequest] DataSourceRequest request, EditableCustomProperty editableCustomProperty)
        {
            var customProperties = model.HardwareCustomProperties.EditableCustomProperties;
            try
            {
                EditableCustomPropertyService.DeleteEditableCustomProperty(customProperties, editableCustomProperty);
            }
            catch (ServiceValidationException sve)
            {
                sve.ValidationErrors.ToList().ForEach(error => ModelState.AddModelError(string.Empty, error));
            }

            return Json(ModelState.ToDataSourceResult());
        }

        #endregion

        /// <summary>
        /// Gets the note column representation for the specified virtual machine
        /// </summary>
        /// <param name="vm">The virutal machine</param>
        /// <returns>The notes column for a virtual machine</returns>
        private static string GetNotesColumn(VirtualMachine vm)
        {
            var specificMachineDetails = (vm.MachineType == 3)
                ? GetAppServiceDetails(vm)
                : GetNonAppServiceDetails(vm);

            var notes = new StringBuilder();
            notes.Append(string.Format(CultureInfo.CurrentCulture, "<div class='desc'>{0}{1}</div><div class='drop'></div>" , System.Web.HttpUtility.HtmlEncode(vm.Notes), specificMachineDetails));

            return notes.ToString();
        }

        /// <summary>
        /// Partial view of AppService virtual machine details
        /// </summary>
        /// <param name="vm">The virtual machine</param>
        /// <returns>A view of the details</returns>
        private static string GetAppServiceDetails(VirtualMachine vm)
        {
            var details = new StringBuilder();
            // get route url
            var urlFill = new UrlHelper(System.Web.HttpContext.Current.Request.RequestContext);
            string machineUrl = urlFill.Action(MVCCore.Machine.ActionNames.UserMachines, MVCCore.Machine.Name, new { appServiceId = vm.VirtualMachineID });

            // get components stats
            details.Append("<div class='machine_tray app_service'>");
            details.Append("<div class='details'>");
            vm.Components.GroupBy(c => c.AppServiceComponentTemplate).ToList().ForEach(g =>
            {
                var firstItem = g.FirstOrDefault();
                string componentName = string.Empty;
                if (firstItem != null)
                    componentName = firstItem.AppServiceComponentTemplate.Name;
                int count = g.Count();

                var imageUrl = new UrlHelper(System.Web.HttpContext.Current.Request.RequestContext).Content("~/Content/Images/machine/database_small.png");

                // add the first icon - database icon - app service
                details.AppendFormat(CultureInfo.CurrentCulture, "<span class='machine' title='{1}', style='background-image: url({0}) !important;'></span>", imageUrl, System.Web.HttpUtility.HtmlEncode(componentName));
                details.AppendFormat(CultureInfo.CurrentCulture, "<span title='{0}'>{1}</span> x {2}", System.Web.HttpUtility.HtmlEncode(componentName), System.Web.HttpUtility.HtmlEncode(componentName.Truncate(30)), count);
                details.Append("<br/>");
            });
            details.Append("<br/>");
            details.Append("<div class='details_link'>");
            details.AppendFormat(CultureInfo.CurrentCulture, "<a href='{0}'>{1}</a>", machineUrl, Resources.Labels.ViewMachines);
            details.Append("</div>");

            details.Append("</div>");
            details.Append("</div>");

            return details.ToString();
        }

        /// <summary>
        /// Partial view of non AppService virtual machine details
        /// </summary>
        /// <param name="vm">The virtual machine</param>
        /// <returns>A view of the details</returns>
        private static string GetNonAppServiceDetails(VirtualMachine vm)
        {
            var details = new StringBuilder();
            var detailsUrl = new UrlHelper(System.Web.HttpContext.Current.Request.RequestContext).Action(MVCCore.Machine.ActionNames.UserMachineCompleteDetails, MVCCore.Machine.Name, new { machineId = vm.VirtualMachineID });
            details.Append(string.Format(CultureInfo.CurrentCulture, "<div class='machine_tray'><span class='machine cpu' title='CPUs'></span> {0}", vm.VMCPUs));
            details.Append(string.Format(CultureInfo.CurrentCulture, "<span class='sep'>|</span> <span class='machine memory' title='Memory'></span> {0} MB", vm.VMTotalMemoryMB));
            details.Append(string.Format(CultureInfo.CurrentCulture, "<span class='sep'>|</span> <span class='machine storage' title='Storage'></span> {0} GB", vm.VMTotalStorageGB));
            details.Append(string.Format(CultureInfo.CurrentCulture, "<span class='sep'>|</span> <a class='ajax-dialog' jq-title='More Details' jq-href='{0}' jq-byline=' '>More details...</a>", detailsUrl));
            details.Append("</div>");

            return details.ToString();
        }

        /// <summary>
        /// Gets the new expiration date time from the lease model.
        /// </summary>
        /// <param name="model">The lease model.</param>
        /// <returns>The new expiration date time.</returns>
        private static DateTime? GetNewExpirationDateTime(EditMachineLeaseModel model)
        {
            if (model.NeverExpires)
            {
                return null;
            }

            var expDate = model.NewExpirationDate;

            return new DateTime(expDate.Year, expDate.Month, expDate.Day, expDate.Hour, expDate.Minute, 0);
        }

        /// <summary>
        /// Updates the resource request storage volumes using the storage volumes model
        /// </summary>
        /// <param name="reconfigureRequest">The resource request associated with a machine reconfigure</param>
        /// <param name="updatedVolumes">The volume data that was updated in the reconfigure machine model</param>
        private static void UpdateReconfigureStorageVolumes(ResourceRequest reconfigureRequest, IList<GenericStorageVolume> updatedVolumes)
        {
            var volumes = (from gv in updatedVolumes where !gv.ToBeDeleted select gv.ToEvteToStorageVolume()).ToList();

            reconfigureRequest.StorageVolumes = new Collection<StorageVolume>(volumes);
        }

        /// <summary>
        /// Updates the reconfigure request network collection that was updated using the reconfigure machine model
        /// </summary>
        /// <param name="reconfigureRequest">The resource request associated with a machine reconfigure</param>
        /// <param name="updatedNetworks">The network data that was updated in the reconfigure machine model</param>
        private static void UpdateReconfigureNetworks(ResourceRequest reconfigureRequest, IList<NetworkAdapter> updatedNetworks)
        {
            reconfigureRequest.NetworkAdapters = new Collection<NetworkAdapter>(updatedNetworks);
        }

        /// <summary>
        /// This action gets called when the request connection file is selected from the list of available user actions
        /// </summary>
        /// <param name="machine">The virtual machine to create, settings come from this parameter</param>
        /// <param name="content">The file content</param>
        /// <param name="contentType">The type of content to return</param>
        /// <param name="fileSuffix">The file suffix</param>
        /// <returns>FileStreamResult of the file that was created</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private ActionResult FileStream(VirtualMachine machine, string content, string contentType, string fileSuffix)
        {
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            writer.WriteLine(content);
            writer.Flush();
            stream.Seek(0, SeekOrigin.Begin);
            return File(stream, contentType, machine.VirtualMachineName + fileSuffix);
        }

        /// <summary>
        /// Displays the Edit or View Machine form based on the machine ownership
        /// </summary>
        /// <param name="machineId">The Physical/Virtual Machine Id</param>
        /// <returns>ActionResult to the Edit or Virtual form view </returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        private ActionResult EditOrViewMachine(Guid machineId)
        {
            var machine = MachineService.GetMachineById(machineId);
            EditMachineModel editMachineModel = null;

            if (machine != null)
            {
                editMachineModel = new EditMachineModel { BaseMachine = machine, User = User };

                if (editMachineModel.IsOwnerEditable && !editMachineModel.IsReadOnly)
                {
                    editMachineModel.Users = UserService.GetAllUsers().Select(u => u.UserName).ToList();
                }

                // Get the available cost profiles for the specified physical machine
                if (editMachineModel.IsCostProfileEditable && !editMachineModel.IsReadOnly)
                {
                    // Get All Cost Profiles
                    var costProfiles = new List<CostProfile>();
                    costProfiles.AddRange(CostProfileService.GetAllCostProfiles());

                    // Add an empty cost profile for no cost profile selections
                    costProfiles.Insert(0, new CostProfile { CostProfileID = default(Guid), CostProfileName = string.Empty });

                    editMachineModel.CostProfiles = costProfiles;

                    // Get the currently selected cost profile for the machine
                    if (machine.PhysicalMachine != null && machine.PhysicalMachine.CostProfile != null)
                    {
                        editMachineModel.SelectedCostProfileId = machine.PhysicalMachine.CostProfile.CostProfileID;
                    }
                }

                var machineCustomPropertiesModel = new EditableCustomPropertiesModel 
                { 
                    CanChangeIsRuntime = true,
                    CallbackController = Name,
                    CallbackAction = ActionNames.MachineCustomPropertiesJson,
                    CallbackAddAction = ActionNames.AddMachineCustomPropertyJson,
                    CallbackEditAction = ActionNames.EditMachineCustomPropertyJson,
                    CallbackDeleteAction = ActionNames.DeleteMachineCustomPropertyJson,
                    IsEditableCustomPropertiesReadOnly = editMachineModel.IsReadOnly,
                };
                machine.EditableCustomProperties.ToList().ForEach(ecp => machineCustomPropertiesModel.EditableCustomProperties.Add(ecp));
                machineCustomPropertiesModel.EditableCustomPropertiesCallbackParameters.Add("machineID", machine.VirtualMachine.VirtualMachineID.ToString());
                editMachineModel.MachineCustomProperties = machineCustomPropertiesModel;

                if (machine.PhysicalMachine != null)
                {
                    var hardwareCustomPropertiesModel = new EditableCustomPropertiesModel
                    { 
                        CanChangeIsRuntime = false,
                        CallbackController = Name,
                        CallbackAction = ActionNames.HardwareCustomPropertiesJson,
                        CallbackAddAction = ActionNames.AddHardwareCustomPropertyJson,
                        CallbackEditAction = ActionNames.EditHardwareCustomPropertyJson,
                        CallbackDeleteAction = ActionNames.DeleteHardwareCustomPropertyJson,
                        IsEditableCustomPropertiesReadOnly = !(editMachineModel.IsHardwareEditable)
                    };
                    
                    var physicalMachineProperties = machine.PhysicalMachine.PhysicalMachineProperties;
                    if (physicalMachineProperties != null)
                    {
                        physicalMachineProperties.Where(p => !p.Name.StartsWith("__", StringComparison.OrdinalIgnoreCase)).ToList().ForEach(p => hardwareCustomPropertiesModel.EditableCustomProperties.Add(new EditableCustomProperty(p)));
                    }

                    hardwareCustomPropertiesModel.EditableCustomPropertiesCallbackParameters.Add("machineID", machine.VirtualMachine.VirtualMachineID.ToString());
                    editMachineModel.HardwareCustomProperties = hardwareCustomPropertiesModel;
                }

                var amazonMachine = machine as AmazonCloudMachine;
                if (amazonMachine != null && editMachineModel.IsElasticIPEditable)
                {
                    editMachineModel.ElasticIPAddresses = MachineService.GetAvailableElasticIPAddresses(amazonMachine);
                }

                // save this model in session
                if (Session != null)
                {
                    Session["WellaNor_EditMachineModel"] = editMachineModel;
                }
            }

            return PartialView(MVCCore.Views.Machine.EditMachine, editMachineModel);
        }

        /// <summary>
        /// Edits the machine(s) lease.
        /// </summary>
        /// <param name="canChangeLease">If true, change lease directly; else request lease extension.</param>
        /// <param name="machineIds">The selected machine ids</param>
        /// <returns>An action result.</returns>
        private ActionResult EditMachineLease(Guid[] machineIds, bool canChangeLease)
        {
            var machines = ((machineIds != null) && machineIds.Any()) ? MachineService.GetMachinesForBulkAction(machineIds).ToList() : null;
            var model = new EditMachineLeaseModel
            {
                Machines = machines,
                CanChangeLease = canChangeLease,
                IsBulk = machines != null && machines.Count > 1
            };

            var now = DateTime.Now;

            // If model is for single machine, display machine lease values
            if (!model.IsBulk)
            {
                var machine = model.Machine;
                var expires = ((machine != null) ? machine.VirtualMachine.Expires : now) ?? now;
                model.NewExpirationDate = expires > now ? expires : now.AddDays(1);
                model.NeverExpires = false;
            }
            else
            {
                model.NewExpirationDate = now;
                model.NeverExpires = false;
            }

            // Save the Edit Machine Lease Model to session
            if (Session != null)
            {
                Session[EditMachineLeaseModelSessionKey] = model;
            }

            return PartialView(MVCCore.Views.Machine.EditMachineLease, model);
        }

        /// <summary>
        /// Validates a network that is being reconfigured
        /// </summary>
        /// <param name="model">The Reconfigure Machine Model</param>
        /// <param name="network">The reconfigure network to validate</param>
        private void ValidateReconfigureNetwork(ReconfigureMachineModel model, ReconfigureNetworkModel network)
        {
            if (string.IsNullOrWhiteSpace(network.Name))
            {
                ModelState.AddModelError(string.Empty, string.Format(CultureInfo.CurrentCulture, Resources.Messages.RequiredFieldFormatted, Resources.Labels.Name));
            }

            if (model.ReconfigureRequestNetworks != null && model.ReconfigureRequestNetworks.FirstOrDefault(n => n.NetworkName == network.Name && ((object)n).GetHashCode() != network.Id) != null)
            {
                ModelState.AddModelError(string.Empty, Resources.Messages.NetworkExists);
            }
        }

        /// <summary>
        /// Holds the action names of the controller
        /// </summary>
        [GeneratedCode("T4MVC", "2.0")]
        [DebuggerNonUserCode]
        public class ActionNamesClass
        {
            public readonly string UserMachines = "UserMachines";
            public readonly string UserMachinesJson = "UserMachinesJson";
            public readonly string UserMachineCompleteDetails = "UserMachineCompleteDetails";
            public readonly string ExpiringMachines = "ExpiringMachines";
            public readonly string ExpiringMachinesJson = "ExpiringMachinesJson";
            public readonly string ExpiringMachineDetails = "ExpiringMachineDetails";
            public readonly string ViewProperties = "ViewProperties";
            public readonly string EditMachine = "EditMachine";
            public readonly string SelectCostProfile = "SelectCostProfile";
            public readonly string EditMachineLoadBalancerDetails = "EditMachineLoadBalancerDetails";
            public readonly string MachineLoadBalancersJson = "MachineLoadBalancersJson";
            public readonly string ReconfigureMachine = "ReconfigureMachine";
            public readonly string ExecuteReconfigureMachine = "ExecuteReconfigureMachine";
            public readonly string CancelReconfigureMachine = "CancelReconfigureMachine";
            public readonly string ReconfigureMachineNetworksJson = "ReconfigureMachineNetworksJson";
            public readonly string AddReconfigureNetworkJson = "AddReconfigureNetworkJson";
            public readonly string EditReconfigureNetworkJson = "EditReconfigureNetworkJson";
            public readonly string DeleteReconfigureNetworkJson = "DeleteReconfigureNetworkJson";
            public readonly string ChangeLease = "ChangeLease";
            public readonly string RequestLeaseExtension = "RequestLeaseExtension";
            public readonly string ManageSnapshots = "ManageSnapshots";
            public readonly string ApplySnapshot = "ApplySnapshot";
            public readonly string DeleteSnapshot = "DeleteSnapshot";
            public readonly string NewSnapshot = "NewSnapshot";
            public readonly string UpdateSnapshotOperationProgress = "UpdateSnapshotOperationProgress";
            public readonly string ShowConsoleTicket = "ShowConsoleTicket";
            public readonly string UpdateConsoleTicketRequestOperationProgress = "UpdateConsoleTicketRequestOperationProgress";
            public readonly string ConfirmMachineAction = "ConfirmMachineAction";
            public readonly string ConnectViaRdp = "ConnectViaRdp";
            public readonly string ConnectViaIca = "ConnectViaIca";
            public readonly string ConnectToVdi = "ConnectToVdi";
            public readonly string ConnectViaVmrc = "ConnectViaVmrc";
            public readonly string ExpirationReminder = "ExpirationReminder";
            public readonly string ExportCertificate = "ExportCertificate";
            public readonly string MachineCustomProperties = "MachineCustomProperties";
            public readonly string MachineCustomPropertiesJson = "MachineCustomPropertiesJson";
            public readonly string AddMachineCustomPropertyJson = "AddMachineCustomPropertyJson";
            public readonly string EditMachineCustomPropertyJson = "EditMachineCustomPropertyJson";
            public readonly string DeleteMachineCustomPropertyJson = "DeleteMachineCustomPropertyJson";
            public readonly string HardwareCustomProperties = "HardwareCustomProperties";
            public readonly string HardwareCustomPropertiesJson = "HardwareCustomPropertiesJson";
            public readonly string AddHardwareCustomPropertyJson = "AddHardwareCustomPropertyJson";
            public readonly string EditHardwareCustomPropertyJson = "EditHardwareCustomPropertyJson";
            public readonly string DeleteHardwareCustomPropertyJson = "DeleteHardwareCustomPropertyJson";
            public readonly string ProcessResult = "ProcessResult";
            public readonly string ProcessAjaxResult = "ProcessAjaxResult";
        }

        /// <summary>
        /// Holds the action name constants of the controller
        /// </summary>
        [GeneratedCode("T4MVC", "2.0")]
        [DebuggerNonUserCode]
        public class ActionNameConstants
        {
            public const string UserMachines = "UserMachines";
            public const string UserMachinesJson = "UserMachinesJson";
            public const string UserMachineCompleteDetails = "UserMachineCompleteDetails";
            public const string ExpiringMachines = "ExpiringMachines";
            public const string ExpiringMachinesJson = "ExpiringMachinesJson";
            public const string ExpiringMachineDetails = "ExpiringMachineDetails";
            public const string ViewProperties = "ViewProperties";
            public const string EditMachine = "EditMachine";
            public const string SelectCostProfile = "SelectCostProfile";
            public const string EditMachineLoadBalancerDetails = "EditMachineLoadBalancerDetails";
            public const string MachineLoadBalancersJson = "MachineLoadBalancersJson";
            public const string ReconfigureMachine = "ReconfigureMachine";
            public const string ExecuteReconfigureMachine = "ExecuteReconfigureMachine";
            public const string CancelReconfigureMachine = "CancelReconfigureMachine";
            public const string ReconfigureMachineNetworksJson = "ReconfigureMachineNetworksJson";
            public const string AddReconfigureNetworkJson = "AddReconfigureNetworkJson";
            public const string EditReconfigureNetworkJson = "EditReconfigureNetworkJson";
            public const string DeleteReconfigureNetworkJson = "DeleteReconfigureNetworkJson";
            public const string ChangeLease = "ChangeLease";
            public const string RequestLeaseExtension = "RequestLeaseExtension";
            public const string ManageSnapshots = "ManageSnapshots";
            public const string ApplySnapshot = "ApplySnapshot";
            public const string DeleteSnapshot = "DeleteSnapshot";
            public const string NewSnapshot = "NewSnapshot";
            public const string UpdateSnapshotOperationProgress = "UpdateSnapshotOperationProgress";
            public const string ShowConsoleTicket = "ShowConsoleTicket";
            public const string UpdateConsoleTicketRequestOperationProgress = "UpdateConsoleTicketRequestOperationProgress";
            public const string ConfirmMachineAction = "ConfirmMachineAction";
            public const string ConnectViaRdp = "ConnectViaRdp";
            public const string ConnectViaIca = "ConnectViaIca";
            public const string ConnectToVdi = "ConnectToVdi";
            public const string ConnectViaVmrc = "ConnectViaVmrc";
            public const string ExpirationReminder = "ExpirationReminder";
            public const string ExportCertificate = "ExportCertificate";
            public const string MachineCustomProperties = "MachineCustomProperties";
            public const string MachineCustomPropertiesJson = "MachineCustomPropertiesJson";
            public const string AddMachineCustomPropertyJson = "AddMachineCustomPropertyJson";
            public const string EditMachineCustomPropertyJson = "EditMachineCustomPropertyJson";
            public const string DeleteMachineCustomPropertyJson = "DeleteMachineCustomPropertyJson";
            public const string HardwareCustomProperties = "HardwareCustomProperties";
            public const string HardwareCustomPropertiesJson = "HardwareCustomPropertiesJson";
            public const string AddHardwareCustomPropertyJson = "AddHardwareCustomPropertyJson";
            public const string EditHardwareCustomPropertyJson = "EditHardwareCustomPropertyJson";
            public const string DeleteHardwareCustomPropertyJson = "DeleteHardwareCustomPropertyJson";
            public const string ProcessResult = "ProcessResult";
            public const string ProcessAjaxResult = "ProcessAjaxResult";
        }
    }
}
