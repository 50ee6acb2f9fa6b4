/*
 * Adapts a VirtualMachineTemplate as a template whose MachineType is set to value 1. CPU and
 * memory match settings are stored as string properties through BaseTemplate's GetPropertyValue
 * and SetPropertyValue: each is written as the enum's integer text, or null to clear it, and read
 * back through ToEnum. The service profile template and boot policy are plain auto-properties that
 * are not kept in that property store.
 */
using System.Globalization;
using WellaNor.UcsModel;
using VirtualMachineTemplate = WellaNor.ManagementModel.VirtualMachineTemplate;
using WellaNor.Web.Common.Utilities;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Models
{
	public class PhysicalTemplate : BaseTemplate
	{
		/// <summary>
		/// The parameterless constructor chains to the other one with a null template, so the
		/// MachineType assignment runs on both paths.
		/// </summary>
		public PhysicalTemplate() : this(null) {}
		public PhysicalTemplate(VirtualMachineTemplate machineTemplate) :
			base(machineTemplate)
		{
            // IT loops in the designer when Common.Enums.MachineType is used as designer tries to locate those assembly too
            MachineType = (WellaNor.Common.Enums.MachineType) (1);
		}

		public TemplateResourceMatch? CpuResourceMatch
		{
			get
			{
				string v = GetPropertyValue("__matching_cpu");
				// An absent property reads as null rather than as a default enum value.
				return v == null ? (TemplateResourceMatch?)null : v.ToEnum<TemplateResourceMatch>();
			}
			set
			{
                string val = value == null ? null : ((int) value.Value).ToString(CultureInfo.CurrentCulture);
				SetPropertyValue("__matching_cpu", val);
			}
		}

		public TemplateResourceMatch? MemoryResourceMatch
		{
			get
			{
				string v = GetPropertyValue("__matching_memory");
				return v == null ? (TemplateResourceMatch?)null : v.ToEnum<TemplateResourceMatch>();
			}
			set
			{
				string val = value == null ? null : ((int) value.Value).ToString(CultureInfo.CurrentCulture);
				SetPropertyValue("__matching_memory", val);
			}
		}

		public bool IsCiscoTemplate
		{
			// True only when PlatformType matches the literal exactly, including case.
			get { return PlatformType == "CiscoUcs"; }
		}

        public ServiceProfileTemplate CiscoServiceProfileTemplate { get; set; }
        public BootPolicy CiscoBootPolicy { get; set; }
	}
}
