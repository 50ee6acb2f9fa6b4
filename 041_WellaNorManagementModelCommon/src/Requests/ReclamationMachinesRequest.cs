namespace WellaNor.ManagementModel.Common.Requests
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Reclamation machine
    /// </summary>
    public class ReclamationMachine
    {
        /// <summary>
        /// Gets or sets Virtual machine id.
        /// </summary>
        public Guid VirtualMachineID { get; set; }

        /// <summary>
        /// Gets or sets Status.
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets Group Name.
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// Gets or sets Machine NAme.
        /// </summary>
        public string MachineName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether flag to indicate whether component or container.
        /// </summary>
        public bool IsComponent { get; set; }

        /// <summary>
        /// Gets or sets the expiration date.
        /// </summary>
        public DateTime? Expires { get; set; }
        
        /// <summary>
        /// Gets or sets UserName.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets CPU Usage Average.
        /// </summary>
        public decimal? CpuUsageAverage { get; set; }

        /// <summary>
        /// Gets or sets Disk Usage Average.
        /// </summary>
        public decimal? DiskUsageAverage { get; set; }

        /// <summary>
        /// Gets or sets Memory Usage Average.
        /// </summary>
        public decimal? MemUsageAverage { get; set; }

        /// <summary>
        /// Gets or sets Network Usage Average.
        /// </summary>
        public decimal? NetUsageAverage { get; set; }

        /// <summary>
        /// Gets or sets Last collected time.
        /// </summary>
        public DateTime? LastCollectedTime { get; set; }
        
        /// <summary>
        /// Gets or sets performance time stamp.
        /// </summary>
        public DateTime? PerfTimeStamp { get; set; }

        /// <summary>
        /// Gets or sets daily Cost.
        /// </summary>
        public decimal DailyCost { get; set; }

        /// <summary>
        /// Gets or sets ExternalReferenceId.
        /// </summary>
        public string ExternalReferenceId { get; set; }

        /// <summary>
        /// Gets or sets the endpoint external reference id
        /// </summary>
        public string EndpointExternalReferenceId { get; set; }

        /// <summary>
        /// Gets or sets the machine type
        /// </summary>
        public string MachineType { get; set; }

        /// <summary>
        /// Gets or sets the endpoint interface type
        /// </summary>
        public string EndpointInterfaceType { get; set; }

        /// <summary>
        /// Gets or sets the endpoint name
        /// </summary>
        public string InterfaceDisplayName { get; set; }
    }

    /// <summary>
    /// Reclamation machines request object
    /// </summary>
    public class ReclamationMachinesRequest
    {
        /// <summary>
        /// Initialises the five filter and order-by lists to empty lists so entries can be appended
        /// at once. ReclamationMachinesResult is left null. Skip, Take and TotalMachinesResult
        /// start at zero.
        /// </summary>
        public ReclamationMachinesRequest()
        {
            // Nothing in this type keeps FilterResource, FilterOperator and FilterValue at the
            // same length or checks their entries.
            this.FilterResource = new List<string>();
            this.FilterOperator = new List<string>();
            this.FilterValue = new List<string>();
            // OrderByResource and OrderByDirection are likewise separate lists with no length or
            // value check. Assigning null replaces the empty list.
            this.OrderByResource = new List<string>();
            this.OrderByDirection = new List<string>();
        }

        /// <summary>
        /// Gets or sets MachineName_Filter.
        /// </summary>
        public string MachineNameFilter { get; set; }

        /// <summary>
        /// Gets or sets UserName_Filter.
        /// </summary>
        public string UserNameFilter { get; set; }

        /// <summary>
        /// Gets or sets GroupID_Filter.
        /// </summary>
        public string GroupNameFilter { get; set; }

        /// <summary>
        /// Gets or sets TenantId.
        /// </summary>
        public string TenantId { get; set; }

        /// <summary>
        /// Gets or sets PlatformType_Filter.
        /// </summary>
        public string PlatformTypeFilter { get; set; }

        /// <summary>
        /// Gets or sets IsComponent_Filter.
        /// </summary>
        public bool? IsComponentFilter { get; set; }

        /// <summary>
        /// Gets or sets Status_filter.
        /// </summary>
        public string StatusFilter { get; set; }

        /// <summary>
        /// This is an optional expiry range. Either bound may be null, and no check stops the start
        /// from falling after the end.
        /// </summary>
        public DateTime? ExpiresStartDateFilter { get; set; }
        public DateTime? ExpiresEndDateFilter { get; set; }

        /// <summary>
        /// Gets or sets FilterResource.
        /// </summary>
        public List<string> FilterResource { get; set; }

        /// <summary>
        /// Gets or sets FilterOperator.
        /// </summary>
        public List<string> FilterOperator { get; set; }

        /// <summary>
        /// Gets or sets FilterValue.
        /// </summary>
        public List<string> FilterValue { get; set; }

        /// <summary>
        /// Gets or sets OrderByResource.
        /// </summary>
        public List<string> OrderByResource { get; set; }

        /// <summary>
        /// Gets or sets OrderByDirection.
        /// </summary>
        public List<string> OrderByDirection { get; set; }

        /// <summary>
        /// Gets or sets Skip.
        /// </summary>
        public int Skip { get; set; }

        /// <summary>
        /// Gets or sets Take.
        /// </summary>
        public int Take { get; set; }

        /// <summary>
        /// Gets or sets TotalMachineResult.
        /// </summary>
        public int TotalMachinesResult { get; set; }

        /// <summary>
        /// Reclamation machines result.
        /// </summary>
        public List<ReclamationMachine> ReclamationMachinesResult { get; set; }
    }
}
