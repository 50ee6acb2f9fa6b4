// Stand-in for MvcSiteMapProvider's site map node: a System.Web site map node that knows
// whether it is shown as a link.
namespace MvcSiteMapProvider
{
    using System.Web;

    public class MvcSiteMapNode : SiteMapNode
    {
        public MvcSiteMapNode(SiteMapProvider provider, string key)
            : base(provider, key)
        {
            Clickable = true;
        }

        public bool Clickable { get; set; }
    }
}
