namespace WellaNor.Web.SelfService.Models
{
    using WellaNor.ManagementModel;
    using WellaNor.Web.SelfService.Utilities;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Diagnostics.CodeAnalysis;
    using System.Web;

    /// <summary>
    /// Defines a VM
    /// </summary>
    public class MachineViewModel
    {
        /// <summary>
        /// The component list is created here so it is never null, even for machines that are not
        /// app services.
        /// </summary>
        public MachineViewModel()
        {
            AppServiceComponentsCount = new List<ComponentsInfoViewModel>();
        }

        /// <summary>
        /// Initializes a new instance of the MachineViewModel class
        /// </summary>
        /// <param name="machine">The machine.</param>
        public MachineViewModel(VirtualMachine machine)
            : this()
        {
            this.Id = machine.VirtualMachineID;
            this.Name = machine.VirtualMachineName;
            this.Description = machine.Notes;
            // The stored integer is cast to the enum name; a value outside the enum gives its
            // number as text.
            this.MachineType = ((MachineTypeT)machine.MachineType).ToString();
            // Status is empty when the extension record is missing.
            this.Status = machine.VirtualMachineExt != null ? machine.VirtualMachineExt.Status : string.Empty;
            this.IsRunning = machine.IsRunning;
            // Missing CPU, memory or storage values show as 0.
            this.Cpus = machine.VMCPUs.GetValueOrDefault();
            this.Memory = machine.VMTotalMemoryMB.GetValueOrDefault();
            this.Storage = machine.VMTotalStorageGB.GetValueOrDefault();
            this.OperatingSystemFamily = machine.GuestOSFamily;
            // Machines whose template has no icon fall back to the default icon; the template
            // itself is read without a null check.
            this.DisplayIconId = machine.VirtualMachineTemplate.DisplayIconId.HasValue ? machine.VirtualMachineTemplate.DisplayIconId.Value : DisplayIcon.DefaultIconId;
            // The expiry is formatted with the UI culture's short date and time patterns, for
            // example a US UI culture gives "M/d/yyyy h:mm tt".
            this.Expires = machine.Expires.HasValue ? machine.Expires.Value.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern + " " + CultureInfo.CurrentUICulture.DateTimeFormat.ShortTimePattern, CultureInfo.CurrentCulture) : null;

            // SQL machines count as app services only when they are not components of another
            // service, so components are never grouped themselves.
            if (machine.MachineType == (int)MachineTypeT.AppService || (machine.MachineType == (int)MachineTypeT.MicrosoftSql && !machine.IsComponent))
            {
                IsAppService = true;
                // Components are grouped by template, so each entry shows one template with how
                // many machines use it.
                var groups = machine.Components.GroupBy(c => c.AppServiceComponentTemplate).ToList();

                groups.ForEach(compGroup =>
                {

                    var component = compGroup.FirstOrDefault();

                    // This check guards against an empty group.
                    if (component == null) { return; }
                    
                    var componentName = component.AppServiceComponentTemplate.Name;
                    var componentCount = compGroup.Count();

                    // Use url helper instead of static url as site could be hosted at virtual directory
                    var imageUrlHelper = new System.Web.Mvc.UrlHelper(HttpContext.Current.Request.RequestContext);
                    var componentDisplayIconId = component.VirtualMachine.VirtualMachineTemplate.DisplayIconId;
                    // The icon id goes on as a query value; an empty id gives "displayIconId="
                    // with no value.
                    var compomentImageUrl = imageUrlHelper.Action(MVCCore.DisplayIcon.ActionNames.GetDisplayIcon, MVCCore.DisplayIcon.Name) + @"/?displayIconId=" + componentDisplayIconId;

                    // Add to the list.             
                    AppServiceComponentsCount.Add(new ComponentsInfoViewModel
                    {
                        Name = componentName,
                        TruncatedName = componentName.Truncate(30, "..."),
                        Count = componentCount,
                        ImageUrl = compomentImageUrl
                    });

                });
            }
        }

        /// <summary>
        /// Gets or sets the machine Id
        /// </summary>
        public System.Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the machine name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the machine description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the machine type
        /// </summary>
        public string MachineType { get; set; }

        /// <summary>
        /// Gets or sets the machine Status
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether machine is running
        /// </summary>
        public bool IsRunning { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether machine is App Server/MicrosoftSqlCluster
        /// </summary>
        public bool IsAppService { get; set; }
        
        /// <summary>
        /// Gets or sets the number of CPUs
        /// </summary>
        public int Cpus { get; set; }

        /// <summary>
        /// Gets or sets memory in MB
        /// </summary>
        public long Memory { get; set; }

        /// <summary>
        /// Gets or sets storage in GB
        /// </summary>
        public long Storage { get; set; }

        /// <summary>
        /// Gets or sets OS Family name
        /// </summary>
        public string OperatingSystemFamily { get; set; }

        /// <summary>
        /// Gets or sets Virtual machine expiration date  as string
        /// </summary>  
        public string Expires { get; set; }

        /// <summary>
        /// Gets or sets DisplayIconId
        /// </summary>
        public System.Guid DisplayIconId { get; set; }

        /// <summary>
        /// Holds one entry per component template with its count; only the constructor sets the
        /// list.
        /// </summary>
        public IList<ComponentsInfoViewModel> AppServiceComponentsCount
        {
            get;
            private set;
        }
    }

    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1402:FileMayOnlyContainASingleClass",
        Justification = "Classes are grouped by model type")]
    public class ComponentsInfoViewModel
    {
        public string Name { get; set; }
        /// <summary>
        /// The name is cut to 30 characters with "..." for display, and the full name is kept in
        /// Name.
        /// </summary>
        public string TruncatedName { get; set; }
        [SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings")]
        public string ImageUrl { get; set; }
        public int Count { get; set; }
    }
}
