using System;
using System.CodeDom.Compiler;
using System.Web;
using System.Web.Mvc;
using WellaNor.Core.Common;
using WellaNor.Web.Common.Configuration;
using WellaNor.Web.Common.Services;
using Elmah;

namespace WellaNor.Web.SelfService.Utilities {
    // While MVC 2 supports using the [Handle Error] attribute that can be applied
    // to a controller class or action method to handle the exception and display 
    // a predefined view when an exception is raised, we need to write the exception
    // information to the Elmah log
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1018:MarkAttributesWithAttributeUsage")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1813:AvoidUnsealedAttributes")]
    public class CustomHandledErrorLoggerFilter : HandleErrorAttribute {
        /// <summary>
        /// Logs to ELMAH and to the application log, then lets HandleErrorAttribute mark the
        /// exception handled and pick the error view.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "WellaNor.Web.Common.Services.LoggingService.LogError(System.String,System.Object[])")]
        public override void OnException(ExceptionContext filterContext) {
            // With a null context, or with custom errors off, this filter neither logs nor handles
            // the exception, so it propagates unhandled.
            if(filterContext != null) {
                // Only handle the error when custom errors are enabled.
                if(!filterContext.HttpContext.IsCustomErrorEnabled)
                    return;

                Exception ex = filterContext.Exception;
                if(ex != null) {
                    // ErrorSignal records the exception in ELMAH even though the base handler
                    // marks it as handled.
                    ErrorSignal.FromCurrentContext().Raise(filterContext.Exception);
                    LoggingService.LogError("The application encountered the following error:\n{0}", filterContext.Exception);
                }

                base.OnException(filterContext);
            }
        }

    }
}
