/*
 * Serves the self-service home area: a dashboard page, a site map partial, an about page and a
 * server status partial. The constructor receives each service and keeps it in a property that the
 * actions read later. Home gathers announcement texts, machine, request, blueprint and log counts
 * into a HomeModel. It also builds two JSON date lists through ToDatesInfoJson, using the shared
 * FutureDateLimit. SiteMap decides whether log-off is offered from the kind of identity on the
 * request, and ServerStatus returns a cached partial.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.Script.Serialization;
using System.Web.Security;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Services;
using WellaNor.Web.Common.Utilities;
using WellaNor.Web.SelfService.Services;
using WellaNor.Web.SelfService.Models;
using WellaNor.Web.SelfService.Utilities;
using Resources;

namespace WellaNor.Web.SelfService.Controllers
{
    [SiteMapFilter(SiteMapNodeKey = "Home")]
    public partial class HomeController : BaseController
    {
        /// <summary>
        /// Services are stored without null checks, so a missing service only fails when an action
        /// that uses it runs.
        /// </summary>
        public HomeController(IAppAppearanceService appAppearanceService, IUserService userService, ISiteMapNodeService siteMapNodeService,
            IMachineService machineService, IRequestService requestService, IBlueprintService blueprintService, IUserLogService userLogService,
            IServerStatusService serverStatusService)
        {
            AppAppearanceService = appAppearanceService;
            UserService = userService;
            SiteMapNodeService = siteMapNodeService;
            MachineService = machineService;
            RequestService = requestService;
            BlueprintService = blueprintService;
            UserLogService = userLogService;
            ServerStatusService = serverStatusService;
        }

        protected IAppAppearanceService AppAppearanceService { get; set; }

        protected IUserService UserService { get; set; }

        protected ISiteMapNodeService SiteMapNodeService { get; set; }

        protected IMachineService MachineService { get; set; }

        protected IRequestService RequestService { get; set; }

        protected IBlueprintService BlueprintService { get; set; }

        protected IUserLogService UserLogService { get; set; }

        protected IServerStatusService ServerStatusService { get; set; }

        //
        // GET: /Home/
        [AuthorizeAttribute]
        public virtual ActionResult Home()
        {
            // The appearance is loaded once and passed to all three GetAnnouncementMessage calls,
            // so they read the same settings rather than each fetching their own.
            var appAppearance = AppAppearanceService.GetAppAppearance();
            var model = new HomeModel();
            model.IsUserInAnyGroup = UserService.IsUserInAnyRole(User);
            model.WelcomeContent = AppAppearanceService.GetAnnouncementMessage("Welcome", appAppearance);
            model.NoAccessAvailableContent = AppAppearanceService.GetAnnouncementMessage("NoAccessAvailable", appAppearance);
            model.SupportInformationContent = AppAppearanceService.GetAnnouncementMessage("SupportInfo", appAppearance);
            model.TotalMachinesCount = MachineService.GetTotalMachinesCount();
            // The same FutureDateLimit goes to this count and to both date lists below, so the
            // dashboard figure and the lists cover one window.
            model.ExpiringMachinesCount = MachineService.GetExpiringMachinesCount(FutureDateLimit);
            model.RunningMachinesCount = MachineService.GetRunningMachinesCount();
            model.StoppedMachinesCount = MachineService.GetStoppedMachinesCount();
            model.PendingRequestsCount = RequestService.GetUserPendingRequestsCount();
            model.ReclamationRequestsCount = RequestService.GetUserReclamationRequestsCount();
            model.BlueprintsCount = BlueprintService.GetUserBlueprintsCount();
            model.UserLogsCount = UserLogService.GetUserLogsCount();
            // Each label is the resource text used as a format string with the day's count as {0}.
            model.ExpiringMachineDatesJson = ToDatesInfoJson(MachineService.GetExpiringMachinesInfo(FutureDateLimit), Labels.MachineExpiring);
            model.DestroyingMachineDatesJson = ToDatesInfoJson(MachineService.GetDestroyingMachineInfo(FutureDateLimit), Labels.MachineDestroyed);
            model.IsUserInManageMachineRole = MachineService.CanUserManageVirtualMachines();
            return View(model);
        }

        public virtual ActionResult SiteMap()
        {
            var siteMapNodes = SiteMapNodeService.GetAvailableSiteMapNodes();
            var currentSiteMapNode = SiteMapNodeService.GetCurrentSiteMapNode(Request.RequestContext);
            // IsLogOffVisible is true only for an authenticated identity that is not a
            // WindowsIdentity. A forms-authenticated user gets true; a Windows-authenticated user
            // or a null user gets false.
            var model = new SiteMapModel
            {
                SiteMapNodes = siteMapNodes,
                CurrentSiteMapNode = currentSiteMapNode,
                IsLogOffVisible = HttpContext.User != null && !(HttpContext.User.Identity is WindowsIdentity) &&
                                  HttpContext.User.Identity.IsAuthenticated
            };
            return PartialView(model);
        }

        public virtual ActionResult About()
        {
            var model = new AboutModel();
            return View(model);
        }

        /// <summary>
        /// The rendered partial is kept for 60 seconds, so requests the cache serves within that
        /// time do not reach ServerStatusService.
        /// </summary>
        [OutputCache(Duration = 60)]
        public virtual ActionResult ServerStatus()
        {
            ServerStatusModel statusModel = ServerStatusService.ServerStatus;
            return PartialView(statusModel);
        }

        /// <summary>
        /// Converts a date/count map into a JSON list of dates with formatted labels.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="labelFormat"></param>
        /// <returns></returns>
        private static string ToDatesInfoJson(IDictionary<DateTime, int> info, string labelFormat)
        {
            // A null map is treated as empty, so the result is "[]" rather than an exception.
            IDictionary<DateTime, int> source = (info ?? new Dictionary<DateTime, int>());
            // Entries come out in the dictionary's enumeration order, not sorted by date. For
            // example, a count of 3 with a format "{0} expiring" gives the label "3 expiring". The
            // number is formatted with the current culture.
            var convertedSource = source.Select(
                                        (kvp) => new
                                        {
                                            date = kvp.Key,
                                            label = String.Format(CultureInfo.CurrentCulture, labelFormat, kvp.Value)
                                        }).ToList();
            // JavaScriptSerializer writes each DateTime in its "\/Date(milliseconds)\/" form,
            // which the consuming script must parse.
            var serializer = new JavaScriptSerializer();
            return serializer.Serialize(convertedSource);
        }

        /// <summary>
        /// This is the single limit that bounds the expiring and destroying look-ahead in Home.
        /// </summary>
        private const int FutureDateLimit = 90;
    }
}
