namespace WellaNor.Web.SelfService.Models
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using MvcSiteMapProvider;
#pragma warning restore 1591

    /// <summary>
    /// Model for the site map.
    /// </summary>    
    public class SiteMapModel
    {
        /// <summary>
        /// Gets or sets the site map nodes.
        /// </summary>
        public IEnumerable<MvcSiteMapNode> SiteMapNodes { get; set; }

        /// <summary>
        /// Gets a value indicating whether the site map is visible.
        /// </summary>
        public bool IsSiteMapVisible
        {
            get
            {
                // Count() walks the whole sequence; an empty or null sequence hides the site map.
                return SiteMapNodes != null && SiteMapNodes.Count() > 0;
            }
        }

        /// <summary>
        /// Gets or sets the current site map node.
        /// </summary>
        public SiteMapNode CurrentSiteMapNode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the log off link should be visible.
        /// </summary>
        public bool IsLogOffVisible { get; set; }
    }
}
