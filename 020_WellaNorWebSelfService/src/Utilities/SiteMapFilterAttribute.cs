/*
 * Before an action runs, records the mapping from the current route key, produced by ToRouteKey,
 * to the configured SiteMapNodeKey. The mapping is stored in a dictionary kept in the request's
 * route values under "SiteMapRouteMapping", and that dictionary is created on first use.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using WellaNor.Web.Common.Utilities;

namespace WellaNor.Web.SelfService.Utilities {
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public sealed class SiteMapFilterAttribute : ActionFilterAttribute {
        public string SiteMapNodeKey { get; set; }

        public override void OnActionExecuting(ActionExecutingContext filterContext) {
            const string SiteMapRouteMapping = "SiteMapRouteMapping";
            var values = filterContext.RequestContext.RouteData.Values;

            if(!values.ContainsKey(SiteMapRouteMapping))
                values[SiteMapRouteMapping] = new Dictionary<string, string>();

            var map = (Dictionary<string, string>)values[SiteMapRouteMapping];
            // An existing entry for the same route key is overwritten, so the last filter that
            // runs wins.
            map[filterContext.RouteData.ToRouteKey()] = SiteMapNodeKey;
        }
    }
}
