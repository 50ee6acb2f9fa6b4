/*
 * Pairs one approval policy with the provisioning groups offered for approval.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.ComponentModel.DataAnnotations;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Models
{
    public class ApprovalPolicyView
    {
        public ApprovalPolicy ApprovalPolicy { get; set; }

        public IEnumerable<ProvisioningGroup> ApprovalGroups { get; set; }
    }
}
