/*
 * Derives display details for a pending request: its machine, whether that machine is a container,
 * the lease length and the approver's comments. The lease and the comments are looked up by
 * property name among the request's properties.
 */
namespace WellaNor.Web.SelfService.Models
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using WellaNor.ManagementModel;

    public class PendingRequestInfoModel
    {
        public Request Request { get; set; }

        public IEnumerable<RequestProperty> InfoRequestProperties { get; set; }

        public VirtualMachine Machine
        {
            get { return this.Request == null ? null : this.Request.VirtualMachine; }
        }

        public bool IsContainerVM
        {
            get
            {
                // True for App machines and for AppService machines that are not themselves
                // components.
                return this.Machine.MachineType == (int)MachineTypeT.App 
                    || (this.Machine.MachineType == (int)MachineTypeT.AppService && !this.Machine.IsComponent);
            }
        }

        public string LeaseDays
        {
            get
            {
                int leaseDays = 0;

                if (this.Request != null && this.Request.RequestProperties != null)
                {
                    // A lease-days request property takes precedence over the template's lease;
                    // both are reached only when RequestProperties is set.
                    var requestProperty = this.Request.RequestProperties.FirstOrDefault(rp => rp.PropertyName == "VirtualMachine.LeaseDays");

                    if (requestProperty != null)
                    {
                        // The stored text is parsed with the current culture.
                        leaseDays = int.Parse(requestProperty.PropertyValue, CultureInfo.CurrentCulture);
                    }
                    else if (this.Machine != null && this.Machine.VirtualMachineTemplate != null)
                    {
                        leaseDays = this.Request.VirtualMachine.VirtualMachineTemplate.LeaseDays;
                    }
                }

                // Zero or negative days read as the Indefinite label, so "30" shows as 30 and "0"
                // shows as Indefinite.
                return leaseDays <= 0 ? Resources.Labels.Indefinite : leaseDays.ToString(CultureInfo.CurrentCulture);
            }
        }

        public string ApproverComments
        {
            get
            {
                if (this.Request != null && this.InfoRequestProperties != null)
                {
                    var approverCommentsProperty =
                        this.Request.RequestProperties.Where(rp => rp.PropertyName == "__request_approval_reason").FirstOrDefault();

                    if (approverCommentsProperty != null)
                    {
                        // Line breaks become <br/> tags so the comments keep their lines in HTML.
                        return approverCommentsProperty.PropertyValue.Replace(Environment.NewLine, "<br/>");
                    }
                }

                return string.Empty;
            }
        }
    }
}
