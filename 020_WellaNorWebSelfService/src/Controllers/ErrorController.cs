/*
 * Builds an ErrorModel from resource strings and renders it through the shared Error view. Index
 * gives a generic error, and ServiceUnreachable adds resolution text and an error code; only the
 * model contents differ.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Web.Mvc;
using WellaNor.Web.Common.Utilities;
using WellaNor.Web.SelfService.Models;
using WellaNor.Web.SelfService.Utilities;
using T4MVC;

namespace WellaNor.Web.SelfService.Controllers
{
	[SiteMapFilter(SiteMapNodeKey = "Home")]
	public partial class ErrorController : BaseController
	{
		/// <summary>
		/// Index
		/// </summary>
		/// <returns></returns>
		public virtual ActionResult Index()
		{
			// The generic error has no resolution or error code, so both are empty strings rather
			// than null.
			var model = new ErrorModel 
				{
					Title = Resources.Titles.Error,
					Message = Resources.Messages.ErrorEncountered,
					Resolution = string.Empty,
					ErrorCode = string.Empty
				};

			return View(MVCCore.Views.Shared.Error, model);
		}

		public virtual ActionResult ServiceUnreachable()
		{
			// Unlike Index, this model fills in Resolution and ErrorCode as well as the title and
			// message.
			var model = new ErrorModel
				{
					Title = Resources.Titles.ServiceUnreachable,
					Message = Resources.Messages.ServiceCannotBeReached,
					Resolution = Resources.Messages.Assistance,
					ErrorCode = Resources.Messages.ErrorREPO404
				};

			return View(MVCCore.Views.Shared.Error, model);
		}
	}
}
