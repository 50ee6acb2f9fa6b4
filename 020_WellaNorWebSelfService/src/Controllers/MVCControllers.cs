/*
 * Serves the self-service web portal through four MVC controllers. AccountController logs a user
 * on by a picked test account or a typed name, and logs them off. AppServiceController runs
 * two-step add and remove dialogs for app service components: each GET action builds a model,
 * stores it in Session under a fixed key and renders a partial view. The matching POST action gets
 * that model back through SessionModelBinder with the same key, so the GET must run first.
 * BlueprintController returns the user's blueprints as Kendo grid JSON, and DisplayIconController
 * streams a stored icon as a cached PNG.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.Mvc;
using WellaNor.AppServiceModel;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Services;
using WellaNor.Web.Common.Utilities;
using WellaNor.Web.SelfService.Models;
using WellaNor.Web.SelfService.Utilities;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;

namespace WellaNor.Web.SelfService.Controllers
{
    [SiteMapFilter(SiteMapNodeKey = "Home")]
    public partial class AccountController : BaseController
    {
        public AccountController(IAccountService accountService)
        {
            AccountService = accountService;
        }

        protected IAccountService AccountService { get; set; }

        public virtual ActionResult LogOn()
        {
            // The GET form starts with the sentinel user name so the custom-name field is
            // selected, and it offers the service's TestUser and TestAccounts.
            var customUser = new LogOnModel()
            {
                UserName = "__CUSTOM_USER__",
                CustomUserName = AccountService.TestUser,
                TestAccounts = AccountService.TestAccounts
            };

            return View(customUser);
        }

        [HttpPost]
        public virtual ActionResult LogOn(LogOnModel model)
        {
            if (model != null)
            {
                // When the posted UserName is the sentinel, the typed CustomUserName is the login;
                // otherwise the picked account is used. For example, sentinel plus CustomUserName
                // "demo" logs on "demo".
                var username = model.UserName == "__CUSTOM_USER__" ? model.CustomUserName : model.UserName;

                var logonSuccess = AccountService.LogOn(username);

                if (logonSuccess)
                {
                    // On success the user goes to the Home action of the Home controller, named
                    // through the MVCCore helpers.
                    return RedirectToAction(MVCCore.Home.ActionNames.Home, MVCCore.Home.Name);
                }
                else
                {
                    // The error message names the attempted user, and TestAccounts is reloaded so
                    // the redisplayed view again has the account list to choose from.
                    ModelState.AddModelError(string.Empty, string.Format(CultureInfo.CurrentCulture, Resources.Messages.InvalidUser, username));
                    model.TestAccounts = AccountService.TestAccounts;
                }
                return View(model);
            }

            return null;
        }

        public virtual ActionResult LogOff()
        {
            // Logs off through the service, then redirects to LogOn using the ActionNames table
            // declared in this class's other partial.
            AccountService.LogOff();
            return RedirectToAction(ActionNames.LogOn);
        }
    }

    [SiteMapFilter(SiteMapNodeKey = "MyMachines")]
    public partial class AppServiceController : BaseController
    {
        /// <summary>
        /// These keys link each dialog's GET action to its POST action, whose parameter is bound by
        /// SessionModelBinder with the same key, so both sides must use the same constant.
        /// </summary>
        protected const string AddComponentsModelSessionKey = "WellaNor_AddComponentsModelSessionKey";
        protected const string RemoveComponentModelSessionKey = "WellaNor_RemoveComponentModelSessionKey";

        public AppServiceController(IAppServiceService appServiceService, IMachineService machineService, IBlueprintService blueprintService)
        {
            AppServiceService = appServiceService;
            MachineService = machineService;
            BlueprintService = blueprintService;
        }

        protected IAppServiceService AppServiceService { get; set; }

        protected IMachineService MachineService { get; set; }

        protected IBlueprintService BlueprintService { get; set; }
        
        [Authorize(Roles = "Manage Virtual Machine, Manage Enterprise Virtual Machines")]
        public virtual ActionResult AddComponents(Guid[] itemIds)
        {
            var model = new AddComponentsModel();

            // Only the first selected id is used, and an empty array yields Guid.Empty. If no
            // machine comes back, the empty model is still stored and rendered.
            var appServiceMachine = AppServiceService.GetAppServiceMachine(itemIds.FirstOrDefault());
            if (appServiceMachine != null)
            {
                // Store the source app service machine.
                model.AppServiceMachine = appServiceMachine;

                // Set general component model properties.
                if (appServiceMachine.VirtualMachineTemplate != null && appServiceMachine.VirtualMachineTemplate.AppServiceTemplate != null)
                {
                    // Only the template id is read from the machine. The full template is fetched
                    // again, and the component templates are then built from the machine, that
                    // template and the blueprint service.
                    var appServiceTemplateId = appServiceMachine.VirtualMachineTemplate.AppServiceTemplate.Id;
                    var appServiceTemplate = AppServiceService.GetAppServiceTemplate(appServiceTemplateId);
                    model.AppServiceTemplate = appServiceTemplate;

                    if (appServiceTemplate != null)
                    {
					    var componentModels = AppServiceService.GetAppServiceMachineComponentTemplates(appServiceMachine, appServiceTemplate, BlueprintService);

                        foreach (var componentModel in componentModels)
                        {
                            // Find the component for this component template.
                            var component = appServiceMachine.Components.FirstOrDefault(c => c.Id == componentModel.Id);

                            // Check whether this component can be added to the machine.
                            var canAdd = true;
                            if (component != null)
                            {
                                try
                                {
                                    string reason;
                                    // Asks whether one more instance of the component's template
                                    // fits on the machine. A false answer is rethrown as a
                                    // ServiceValidationException carrying the reason, so it takes
                                    // the same catch path, and canAdd stays false so the component
                                    // is left out below.
                                    canAdd = AppServiceHelpers.CanAddComponents(appServiceMachine, component.AppServiceComponentTemplate, 1, out reason);
                                    if (!canAdd)
                                    {
                                        // Cause immediate error.
                                        throw new ServiceValidationException { ValidationErrors = new[] { reason } };
                                    }
                                }
                                catch (ServiceValidationException sve)
                                {
                                    // Refresh grid with updated data with an error message.
                                    var validationErrors = sve.ValidationErrors;
                                    ProcessAjaxResult(validationErrors);
                                }
                            }

                            // Only add the component if it can be added to the component template; otherwise, we will exclude it.
                            if (canAdd && componentModel.AvailableComponentsCount > 0)
                            {
                                // A component is offered only when it is allowed and
                                // AvailableComponentsCount is positive. For example, a count of 0
                                // drops it even when canAdd is true.
                                model.Components.Add(componentModel);
                            }
                        }

                        // Check if there were valid components that qualify to be added (not including model update error result, which can't be easily retrieved).
                        if (model.Components.Count == 0)
                        {
                            // If nothing qualifies, the shared validation-error partial replaces
                            // the dialog and nothing is stored in session.
                            var errors = new List<string> {Resources.Messages.ComponentsLimitReached};
                            var errorModel = new CustomValidationErrorModel {Errors = errors};
                            return PartialView(MVCCore.Views.Shared.DialogValidationError, errorModel);
                        }
                    }
                }
            }

            // Final add components to session always, regardless of whether add action is continuing.
            if (Session != null)
            {
                // The model, including AppServiceMachine, is kept under
                // AddComponentsModelSessionKey for the POST action to rebind.
                Session[AddComponentsModelSessionKey] = model;
            }

            return PartialView(model);
        }

        [HttpPost]
        [Authorize(Roles = "Manage Virtual Machine, Manage Enterprise Virtual Machines")]
        public virtual ActionResult AddComponents([SessionModelBinder(AddComponentsModelSessionKey)] AddComponentsModel model)
        {
            IEnumerable<string> errors = null;
            if (model != null)
            {
                try
                {
                    // Call service method to add the components.
                    var quantityDictionary = model.Components.Where(c => c.NumberToAdd > 0).ToDictionary(c => c.Id, c => c.NumberToAdd);
                    AppServiceService.AddAppServiceComponents(model.AppServiceMachine.VirtualMachineID, quantityDictionary);
                }
                catch (ServiceValidationException sve)
                {
                    // Only service validation failures become the error list; any other exception
                    // propagates out of the action.
                    errors = sve.ValidationErrors;
                }
            }
            else
            {
                errors = new[] { Resources.Messages.InvalidRequest };
            }

            // errors stays null on success, so ProcessAjaxResult receives null for success or a
            // list of messages for failure.
            return ProcessAjaxResult(errors);
        }

        [Authorize(Roles = "Manage Virtual Machine, Manage Enterprise Virtual Machines")]
        public virtual ActionResult RemoveComponent(Guid[] itemIds)
        {
            // The shared confirmation dialog is generic over BaseMachine. These expressions tell
            // it which property gives each row's id and its label.
            var model = new ConfirmUserActionModel<BaseMachine>
            {
                IdExpression = m => m.VirtualMachine.VirtualMachineID,
                DisplayExpression = m => m.VirtualMachine.VirtualMachineName
            };

            // Populate model items with machine to be deleted.
            var selectedMachines = MachineService.GetMachinesForBulkAction(itemIds);
            // With a null or empty selection the model has no items but is still stored and shown.
            if (selectedMachines != null && selectedMachines.Any())
            {
                model.Items = selectedMachines;

                // Populate remaining missing ConfirmUserActionModel properties (Action Id, ActionDisplayText).
                var machine = selectedMachines.First().VirtualMachine;
                // The parent app service comes from the first selected machine only, so every
                // selected component is treated as belonging to it. A missing link yields an empty
                // name and id.
                var appServiceVm = machine.AppServiceComponent != null && machine.AppServiceComponent.AppServiceVirtualMachine != null ? machine.AppServiceComponent.AppServiceVirtualMachine : null;
                var appServiceName = appServiceVm != null ? appServiceVm.VirtualMachineName : string.Empty;
                var appServiceId = appServiceVm != null ? appServiceVm.VirtualMachineID.ToString() : string.Empty;
                // The parent machine id travels as a string so the POST action can parse it back
                // with ToGuid.
                model.UserActionId = appServiceId;
                model.ActionDisplayText = string.Format(CultureInfo.CurrentCulture, Resources.Messages.ConfirmRemoveComponent, appServiceName);

                // Determines the visibility of the "Remove volumes associated with selected machines" checkbox
                model.IsVolumeDeletionVisible = selectedMachines.Any(m =>
                {
                    // The volume checkbox shows if at least one selected machine is an
                    // AmazonCloudMachine with a non-empty Volumes list.
                    var amazonCloudMachine = m as AmazonCloudMachine;
                    return amazonCloudMachine != null && amazonCloudMachine.Volumes != null && amazonCloudMachine.Volumes.Any();
                });
            }

            // Final remove component to session always, regardless of whether remove action is continuing.
            if (Session != null)
            {
                // Stored under RemoveComponentModelSessionKey so the POST action receives the same
                // items, UserActionId and expressions.
                Session[RemoveComponentModelSessionKey] = model;
            }
            return PartialView(MVCCore.Views.Shared.ConfirmUserAction, model);
        }

        [HttpPost]
        [Authorize(Roles = "Manage Virtual Machine, Manage Enterprise Virtual Machines")]
        public virtual ActionResult RemoveComponent([SessionModelBinder(RemoveComponentModelSessionKey)] ConfirmUserActionModel<BaseMachine> model)
        {
            IEnumerable<string> errors = null;
            if (model != null)
            {
                // SelectedItemIds holds what the user confirmed. A null or empty selection removes
                // nothing and reports no error.
                var removeComponentIds = model.SelectedItemIds;
                if (removeComponentIds != null && removeComponentIds.Any())
                {
                    try
                    {
                        // Call service method to delete the component(s).
                        var appServiceMachineId = model.UserActionId.ToGuid();
                        // If UserActionId does not parse to a Guid, for example the empty string
                        // stored when no parent was found, no removal is attempted and no error is
                        // returned.
                        if (appServiceMachineId.HasValue)
                        {
                            // Passes the parent id, the confirmed component ids, a fixed true
                            // argument and the DeleteVolumes choice from the dialog checkbox.
                            AppServiceService.RemoveAppServiceComponents(appServiceMachineId.Value, removeComponentIds, true, model.DeleteVolumes);
                        }
                    }
                    catch (ServiceValidationException sve)
                    {
                        errors = sve.ValidationErrors;
                    }
                }
            }
            else
            {
                // A null model is answered with the InvalidRequest message through the same AJAX
                // result path.
                errors = new List<string> {Resources.Messages.InvalidRequest};
            }

            return ProcessAjaxResult(errors);
        }
    }
        
    [SiteMapFilter(SiteMapNodeKey = "NewRequest")]
    [Authorize]
    public partial class BlueprintController : BaseController
    {
        public BlueprintController(IBlueprintService blueprintService)
        {
            BlueprintService = blueprintService;
        }

        protected IBlueprintService BlueprintService { get; set; }

        /// <summary>
        /// This action needs the request role on top of the class-level Authorize, which already
        /// requires a signed-in user.
        /// </summary>
        [Authorize(Roles = "Request New Virtual Machine")]
        public virtual ActionResult Blueprints()
        {
            return View();
        }

        public virtual ActionResult BlueprintsJson([DataSourceRequest] DataSourceRequest request)
        {
            // Each user blueprint is projected into a BlueprintViewModel and materialized by
            // ToList. Kendo's ToDataSourceResult then applies the grid request's paging, sorting
            // and filtering in memory.
            var blueprints = BlueprintService.GetUserBlueprints().Project<BlueprintViewModel>(bp => new BlueprintViewModel(bp)).ToList();

            // Return the result in JSON format.
            var data = blueprints.ToDataSourceResult(request);

            // AllowGet is needed because MVC otherwise refuses to return JSON to a GET request.
            return Json(data, JsonRequestBehavior.AllowGet);
        }

    }

    public partial class DisplayIconController : Controller
    {
        private IDisplayIconService displayIconService;

        public DisplayIconController(IDisplayIconService displayIconService)
        {
            // Fails at construction rather than at the first icon request.
            if (displayIconService == null) { throw new ArgumentNullException("displayIconService"); }
            this.displayIconService = displayIconService;
        }

        /// <summary>
        /// The server output cache keeps one response per displayIconId for 6000 seconds.
        /// </summary>
        [OutputCache(Duration = 6000, VaryByParam = "displayIconId")]
        public virtual ActionResult GetDisplayIcon(Guid displayIconId)
        {
            // Separately, the client gets an Expires header 30 days ahead, based on server local
            // time.
            Response.Cache.SetExpires(DateTime.Now.AddDays(30));
            // The icon's stored Content bytes are returned as-is with an image/png content type.
            return File(displayIconService.GetDisplayIconById(displayIconId).Content, "image/png");
        }
    
    }

}
