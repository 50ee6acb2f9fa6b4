/*
 * Flattens a VMTemplate and the ManagementEndpoint it belongs to into read-only values for
 * display. Both sources are assigned after construction; until then, numeric values read as 0 and
 * text values as null.
 */
namespace WellaNor.Web.Common.Models
{
    using WellaNor.ManagementModel;
    using WellaNor.ScvmmModel;

    public class ScvmmVMTemplateView
    {
        public VMTemplate VMTemplate { get; set; }

        public ManagementEndpoint ManagementEndpoint { get; set; }

        public int Id
        {
            // Each getter reads the current VMTemplate on every call, so reassigning that property
            // changes all values at once.
            get { return this.VMTemplate == null ? 0 : this.VMTemplate.Id; }
        }

        public string Name
        {
            get { return this.VMTemplate == null ? null : this.VMTemplate.Name; }
        }

        public string ManagementEndpointName
        {
            get { return this.ManagementEndpoint == null ? null : this.ManagementEndpoint.ManagementEndpointName; }
        }

        public int CpuCount
        {
            get { return this.VMTemplate == null ? 0 : this.VMTemplate.CPUCount; }
        }

        public int MemoryInMB
        {
            get { return this.VMTemplate == null ? 0 : this.VMTemplate.MemoryInMB; }
        }

        public string OperatingSystem
        {
            get { return this.VMTemplate == null ? null : this.VMTemplate.OperatingSystem; }
        }

        public string Description
        {
            get { return this.VMTemplate == null ? null : this.VMTemplate.Description; }
        }
    } 
}
