using System;
using System.Web.Mvc;

namespace WellaNor.Web.SelfService.Utilities {
    public abstract class ModelStateTempDataTransferAttribute : ActionFilterAttribute {
        /// <summary>
        /// Export and import share this TempData key, which is the full type name.
        /// </summary>
        protected static readonly string Key = typeof(ModelStateTempDataTransferAttribute).FullName;
    }

    /// <summary>
    /// When applied to any controller action, this attribute will store the current ModelState 
    /// into TempData if ModelState is not currently valid and a redirect is about to be used.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportModelStateToTempDataAttribute : ModelStateTempDataTransferAttribute {
        /// <summary>
        /// Put this on the posting action that redirects, and pair it with Import on the action the
        /// redirect leads to.
        /// </summary>
        public override void OnActionExecuted(ActionExecutedContext filterContext) {
            if(filterContext == null) {
                throw new ArgumentNullException("filterContext");
            }

            // A valid state is not exported, so the page after a successful redirect shows no
            // stale errors.
            if(!filterContext.Controller.ViewData.ModelState.IsValid) {
                // Only export when ModelState is not valid
                if(filterContext.Result is RedirectResult
                    || filterContext.Result is RedirectToRouteResult) {
                    // Export ModelState object array in TempData if redirect is about to occur
                    filterContext.Controller.TempData[Key] = filterContext.Controller.ViewData.ModelState;
                }
            }

            base.OnActionExecuted(filterContext);
        }
    }

    /// <summary>
    /// When applied to any Action, checks for an existing ModelState in TempData.  If it
    /// exists, it restores it to the View - this allows us to display Validation Errors 
    /// after a redirect.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ImportModelStateFromTempDataAttribute : ModelStateTempDataTransferAttribute {
        public override void OnActionExecuted(ActionExecutedContext filterContext) {
            if(filterContext == null) {
                throw new ArgumentNullException("filterContext");
            }

            // Reading the entry marks it for removal at the end of this request, so the saved
            // errors reach one view only.
            ModelStateDictionary modelState = filterContext.Controller.TempData[Key] as ModelStateDictionary;

            if(modelState != null) {
                // Only Import if we are viewing        
                if(filterContext.Result is ViewResult) {
                    // Merge overwrites entries that share a key with the saved state, so the saved
                    // values and errors win.
                    filterContext.Controller.ViewData.ModelState.Merge(modelState);
                } else {
                    // Otherwise remove it.
                    filterContext.Controller.TempData.Remove(Key);
                }
            }

            base.OnActionExecuted(filterContext);
        }
    }
}
