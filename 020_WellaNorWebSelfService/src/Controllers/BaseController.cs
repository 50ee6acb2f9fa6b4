using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using WellaNor.Web.SelfService.Models;

namespace WellaNor.Web.SelfService.Controllers
{
    /// <summary>
    /// Base of the portal's controllers: the answer to an action posted from a dialog.
    /// </summary>
    public abstract class BaseController : Controller
    {
        /// <summary>
        /// No errors: an empty result (the dialog closes). Errors: the validation error dialog.
        /// </summary>
        public virtual ActionResult ProcessAjaxResult(IEnumerable<string> errors)
        {
            var errorList = errors == null ? new List<string>() : errors.ToList();
            if (errorList.Count == 0)
            {
                return new EmptyResult();
            }

            return PartialView(MVCCore.Views.Shared.DialogValidationError, new CustomValidationErrorModel { Errors = errorList });
        }

        /// <summary>
        /// No errors: back to the given action. Errors: the validation error dialog, which leads back there.
        /// </summary>
        public virtual ActionResult ProcessResult(IEnumerable<string> errors, string returnAction, string returnController)
        {
            var errorList = errors == null ? new List<string>() : errors.ToList();
            if (errorList.Count == 0)
            {
                return RedirectToAction(returnAction, returnController);
            }

            return View(MVCCore.Views.Shared.DialogValidationError, new CustomValidationErrorModel { Errors = errorList, ReturnAction = returnAction, ReturnController = returnController });
        }
    }
}
