/*
 * Supplies site-map nodes for navigation from the configured site-map provider.
 * GetAvailableSiteMapNodes walks the tree from its root and collects every clickable node the
 * current HTTP user may access. GetCurrentSiteMapNode returns the provider's current node. When
 * there is none, it resolves a node through a route-key mapping, matched against that same
 * filtered list. Both methods are virtual, so subclasses can replace them.
 */
using System.Collections.Generic;
using System.Linq;using System.Web;
using System.Web.Routing;
using MvcSiteMapProvider;
using WellaNor.Web.Common.Utilities;

namespace WellaNor.Web.SelfService.Services
{
    public class SiteMapNodeService : ISiteMapNodeService
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This is an SSE extension point and should remain as a method.")]
        public virtual IEnumerable<MvcSiteMapNode> GetAvailableSiteMapNodes()
        {
            var availableSiteMapNodes = new List<MvcSiteMapNode>();
            // Reads the ambient request context, so this works only while an HTTP request is being
            // served.
            var context = HttpContext.Current;

            MvcSiteMapNode newNode = System.Web.SiteMap.Provider.RootNode as MvcSiteMapNode;

            AddSiteNodeRecursive(newNode, context, availableSiteMapNodes);

            return availableSiteMapNodes;
        }

        public virtual System.Web.SiteMapNode GetCurrentSiteMapNode(RequestContext requestContext)
        {
            System.Web.SiteMapNode currentSiteMapNode = System.Web.SiteMap.Provider.CurrentNode;

            if (currentSiteMapNode == null)
            {
                // The fallback mapping comes from the route value "SiteMapRouteMapping". A missing
                // entry, or one of another type, leads to a null result.
                var routeMappings = requestContext.RouteData.Values["SiteMapRouteMapping"] as Dictionary<string, string>;
                string key = null;
                var foundKey = routeMappings != null && routeMappings.TryGetValue(requestContext.RouteData.ToRouteKey(), out key);
                if (foundKey)
                {
                    var availableNodes = GetAvailableSiteMapNodes();
                    if (availableNodes != null)
                    {
                        foreach (var availableNode in availableNodes)
                        {
                            // Keys match ignoring case, and the first match in tree order wins.
                            // Nodes the user cannot access or click are never returned by this
                            // path.
                            if (string.Equals(availableNode.Key, key, System.StringComparison.OrdinalIgnoreCase))
                            {
                                return availableNode;
                            }
                        }
                    }
                }
            }
            else
            {
                return currentSiteMapNode;
            }

            return null;
        }

        private static void AddSiteNodeRecursive(MvcSiteMapNode node, HttpContext context,
            List<MvcSiteMapNode> availableSiteMapNodes)
        {
            // Parents are added before their children. A node that is inaccessible or not
            // clickable is left out, but its children are still visited.
            if (node.IsAccessibleToUser(context) && node.Clickable)
            {
                availableSiteMapNodes.Add(node);
            }

            foreach (MvcSiteMapNode childNode in node.ChildNodes)
            {
                AddSiteNodeRecursive(childNode, context, availableSiteMapNodes);
            }
        }
    }
}
