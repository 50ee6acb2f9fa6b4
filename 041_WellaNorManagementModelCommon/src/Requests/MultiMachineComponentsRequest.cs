namespace WellaNor.ManagementModel.Common.Requests
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Request object for querying for multi machine components in the transactional store.
    /// </summary>
    public class MultiMachineComponentsRequest
    {
        /// <summary>
        /// Both lists start empty rather than null, so ids can be added and results read without
        /// null checks. A setter can still replace either one with null.
        /// </summary>
        public MultiMachineComponentsRequest()
        {
            MachineFilterValues = new List<Guid>();
            // Query results are written into this same request object, so it serves as both input
            // and output.
            MultiMachineComponentsResult = new List<MultiMachineComponent>();
        }
        /// <summary>Gets or sets the list of VirtualMachineID's to use as filter.</summary>
        public List<Guid> MachineFilterValues { get; set; }

        /// <summary>Gets or sets the results of the query</summary>
        public List<MultiMachineComponent> MultiMachineComponentsResult { get; set; }

        /// <summary>
        /// Gets or sets the healthy state of the components found.  
        /// </summary>
        public string HealthyState { get; set; }
    }

    /// <summary>
    /// Define components used in multi-machines. 
    /// </summary>
    public class MultiMachineComponent
    {
        /// <summary>Gets or sets the virtual machine name</summary>
        public string VirtualMachineName { get; set; }

        /// <summary>Gets or sets the virtual machine id</summary>
        public Guid VirtualMachineID { get; set; }

        /// <summary>Gets or sets the template id for the virtual machine</summary>
        public int AppServiceComponentTemplateId { get; set; }

        /// <summary>Gets or sets the minimum instances for the virtual machine group</summary>
        public int MinimumInstances { get; set; }

        /// <summary>Gets or sets the name of the virtual machine template</summary>
        public string AppServiceComponentTemplateName { get; set; }

        /// <summary>Gets or sets the id of the virtual machine parent machine</summary>
        public Guid? VirtualMachineParentMachineId { get; set; }
    }
}
