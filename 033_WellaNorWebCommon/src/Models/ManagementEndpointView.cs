/*
 * Edits a management endpoint together with its datacenter skill and optional proxy settings,
 * exposing the endpoint's type as an enum.
 */
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;
using WellaNor.Common;
using WellaNor.ManagementModel;
using WellaNor.Repository.RepositoryModel;

namespace WellaNor.Web.Common.Models
{
    public class ManagementEndpointView
    {
        public ManagementEndpoint ManagementEndpoint { get; set; }

        public Skill VirtualDatacenterSkill { get; set; }

        public EndpointTypeT EndpointType
        {
            get
            {
                // Returns None when the endpoint or its interface type information is missing,
                // instead of failing on null.
                if (ManagementEndpoint == null || ManagementEndpoint.InterfaceTypeInfo == null) return EndpointTypeT.None;
                return (EndpointTypeT) ManagementEndpoint.InterfaceTypeInfo.EndpointType;
            }
        }

        public bool IsProxyServerUsed { get; set; }

        public string ProxyAddress { get; set; }

        public string ProxyPort { get; set; }

        public ConnectionCredential ProxyCredential { get; set; }
    }
}
