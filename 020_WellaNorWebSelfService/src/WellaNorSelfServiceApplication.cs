/*
 * Configures the MVC site at startup and handles events for the whole application.
 * Application_Start first initializes logging, then registers areas, the global error-logging
 * filter, the routes and the custom view engines. Last, it installs the dependency resolver that
 * supplies controller constructor arguments. Every response has its Server header removed, and an
 * unhandled error is logged, cleared and replaced by a fixed HTML error page.
 */
#pragma warning disable 1591

namespace WellaNor.Web.SelfService
{
    using System;
    using System.Globalization;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Routing;
    using WellaNor.Web.Common.Services;
    using WellaNor.Web.Common.Utilities;
    using WellaNor.Web.SelfService.Unity;
    using WellaNor.Web.SelfService.Utilities;
    using Elmah;
    using Resources;

    public class WellaNorSelfServiceApplication : HttpApplication
    {
        protected static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            if (filters != null)
            {
                filters.Add(new CustomHandledErrorLoggerFilter());
            }
        }

        protected static void RegisterRoutes(RouteCollection routes)
        {
            // Keeps requests for .axd handler resources out of MVC routing so their own handlers
            // serve them.
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            // With these defaults, "/" maps to HomeController.Home, and "UserLog/UserLogsJson"
            // maps to UserLogController.UserLogsJson with no id.
            routes.MapRoute(
                "Default", // Route name
                "{controller}/{action}/{id}", // URL with parameters
                new { controller = "Home", action = "Home", id = UrlParameter.Optional } // Parameter defaults
            );
        }

        protected static void RegisterViewEngines(ViewEngineCollection viewEngines)
        {
            if (viewEngines == null)
            {
                return;
            }

            // Inserting at positions 0 and 1 places the custom Web Forms and Razor engines ahead
            // of any engines already registered, so they are asked for views first.
            viewEngines.Insert(0, new CustomWebFormViewEngine());
            viewEngines.Insert(1, new CustomRazorViewEngine());
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        protected void Application_Start()
        {
            // Remove MVC version header.
            MvcHandler.DisableMvcResponseHeader = true;

            // Initialize logging service.
            LoggingService.Initialize(7);

            AreaRegistration.RegisterAllAreas();
            RegisterGlobalFilters(GlobalFilters.Filters);
            RegisterRoutes(RouteTable.Routes);
            RegisterViewEngines(ViewEngines.Engines);

            // Set custom dependency resolver.
            // The resolver lives as long as the application: MVC resolves every controller through it.
            DependencyResolver.SetResolver(new CustomUnityDependencyResolver());
        }

        protected void Application_PreSendRequestHeaders(object sender, EventArgs e)
        {
            // Remove Server header.
            HttpContext.Current.Response.Headers.Remove("Server");
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected void Application_Error(object sender, EventArgs e)
        {
            var exception = HttpContext.Current.Server.GetLastError();

            if (exception != null)
            {
                try
                {
                    // Failures while logging through Elmah are swallowed, so the handler still
                    // clears the error and writes the page below.
                    ErrorSignal.FromCurrentContext().Raise(exception);
                }
                catch (Exception)
                {

                    // Cannot do anything here.
                }
            }

            // Do not let it bubble up further.
            HttpContext.Current.Server.ClearError();

            // The page text comes only from resource strings, so the exception's details are not
            // sent to the client.
            Response.Write(
                string.Format(
                    CultureInfo.CurrentCulture,
                    "<html><head><title>{0}</title></head><body><h1>{1}</h1><p>{2}</p><p>{3}</p><p>{4}</p></body></html>",
                    Titles.Error,
                    Titles.ServiceUnreachable,
                    Messages.ServiceCannotBeReached,
                    Messages.Assistance,
                    Messages.ErrorREPO404));
        }
    }
}
