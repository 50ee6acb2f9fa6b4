/*
 * Serves the user log page and its grid data: UserLogs returns the view, while UserLogsJson gets
 * the logs from the injected IUserLogService, applies the Kendo grid's DataSourceRequest, shifts
 * each returned entry's timestamp to server local time and sends the result as JSON.
 */
#pragma warning disable 1591

namespace WellaNor.Web.SelfService.Controllers
{
    using System;
    using System.Net.Mime;
    using System.Web;
    using System.Web.Caching;
    using System.Web.Mvc;
    using WellaNor.Common.Enums;
    using WellaNor.ManagementModel;
    using WellaNor.Web.Common.Models;
    using WellaNor.Web.Common.Services;
    using WellaNor.Web.Common.Utilities;
    using WellaNor.Web.SelfService.Utilities;
    using Kendo.Mvc.Extensions;
    using Kendo.Mvc.UI;
    using Resources;
    using T4MVC;

    [Authorize]
    [SiteMapFilter(SiteMapNodeKey = "Home")] // Menu option.
    public partial class UserLogController : BaseController
    {
        public UserLogController(IUserLogService userLogService)
        {
            UserLogService = userLogService;
        }

        protected IUserLogService UserLogService
        {
            get;
            set;
        }   

        #region Actions
        public virtual ActionResult UserLogs()
        {
            return View();
        }

        public virtual ActionResult UserLogsJson([DataSourceRequest] DataSourceRequest request)
        {
            var userLogs = UserLogService.GetAllUserLogs(null);
            // Paging, sorting and filtering run before the time shift, so they use the stored
            // timestamps and only entries on the requested page are converted; each item is cast
            // to UserLog, so the service must yield that type.
            var result = userLogs.ToDataSourceResult(request);

            // Convert timestamp to local time.
            foreach (var item in result.Data)
            {
                ((UserLog)item).Timestamp = ((UserLog)item).Timestamp.ToLocalTime();
            }

            return Json(result, JsonRequestBehavior.AllowGet);
        }
        #endregion Actions
    }
}
