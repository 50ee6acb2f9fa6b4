using System.Collections.Generic;
using System.Web.Routing;
using MvcSiteMapProvider;

namespace WellaNor.Web.SelfService.Services
{
    /// <summary>
    /// The site map nodes the current user may reach, and the node of the current request.
    /// </summary>
    public interface ISiteMapNodeService
    {
        IEnumerable<MvcSiteMapNode> GetAvailableSiteMapNodes();

        System.Web.SiteMapNode GetCurrentSiteMapNode(RequestContext requestContext);
    }
}
