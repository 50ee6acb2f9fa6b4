// Stand-in for MvcSiteMapProvider's site map provider: reads the site map file named by "siteMapFile" (default
// ~/Web.sitemap) into MvcSiteMapNode nodes. A node: <siteMapNode key="…" title="…" controller="…" action="…"
// (or url="~/…") roles="task, task" (empty or * for everyone) clickable="false"> with child nodes.
namespace MvcSiteMapProvider
{
    using System;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Web;
    using System.Web.Hosting;
    using System.Xml.Linq;

    public class DefaultSiteMapProvider : StaticSiteMapProvider
    {
        private readonly object sync = new object();
        private string siteMapFile;
        private SiteMapNode root;

        public override void Initialize(string name, NameValueCollection attributes)
        {
            siteMapFile = (attributes == null ? null : attributes["siteMapFile"]) ?? "~/Web.sitemap";
            if (attributes != null) attributes.Remove("siteMapFile");
            base.Initialize(name, attributes);
        }

        public override SiteMapNode BuildSiteMap()
        {
            lock (sync)
            {
                if (root != null) return root;
                Clear();
                var document = XDocument.Load(HostingEnvironment.MapPath(siteMapFile));
                Add(document.Root.Elements().First(e => e.Name.LocalName == "siteMapNode"), null);
                return root;
            }
        }

        protected override SiteMapNode GetRootNodeCore()
        {
            return BuildSiteMap();
        }

        /// <summary>Everyone sees a node without roles (or with "*"); otherwise the user needs one of its roles.</summary>
        public override bool IsAccessibleToUser(HttpContext context, SiteMapNode node)
        {
            if (node == null) throw new ArgumentNullException("node");
            if (node.Roles == null || node.Roles.Count == 0 || node.Roles.Contains("*")) return true;
            var user = context == null ? null : context.User;
            return user != null && node.Roles.Cast<string>().Any(user.IsInRole);
        }

        private SiteMapNode Add(XElement element, SiteMapNode parent)
        {
            string key = (string)element.Attribute("key") ?? Guid.NewGuid().ToString();
            var node = new MvcSiteMapNode(this, key)
            {
                Title = (string)element.Attribute("title"),
                Description = (string)element.Attribute("description"),
                Clickable = (string)element.Attribute("clickable") != "false"
            };
            string url = (string)element.Attribute("url");
            string controller = (string)element.Attribute("controller"), action = (string)element.Attribute("action");
            if (url == null && controller != null) url = "~/" + controller + "/" + (action ?? "Index");
            if (url != null) node.Url = VirtualPathUtility.ToAbsolute(url);
            var roles = ((string)element.Attribute("roles") ?? string.Empty).Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(r => r.Trim()).ToArray();
            if (roles.Length > 0) node.Roles = roles;
            // Adding a node asks for the root: it is known before the first node is added.
            if (parent == null) root = node;
            AddNode(node, parent);
            foreach (var child in element.Elements().Where(e => e.Name.LocalName == "siteMapNode")) Add(child, node);
            return node;
        }
    }
}
