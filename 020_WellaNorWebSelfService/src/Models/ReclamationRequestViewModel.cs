/*
 * Turns a reclamation request into display values: its id, machine name and type, comments, status
 * and icon.
 */
namespace WellaNor.Web.SelfService.Models
{
    using System;
    using WellaNor.ManagementModel;
    using WellaNor.Web.Common.Models;

    public class ReclamationRequestViewModel
    {
        /// <summary>
        /// Leaves all values at their defaults.
        /// </summary>
        public ReclamationRequestViewModel()
        {
        }

        /// <summary>
        /// Name and MachineType stay null when the request has no machine; the machine type number
        /// is shown by its MachineTypeT name.
        /// </summary>
        public ReclamationRequestViewModel(ReclamationRequest request)
            : this()
        {
            this.Id = request.RequestID;

            if (request.VirtualMachine != null)
            {
                this.Name = request.VirtualMachine.VirtualMachineName;
                this.MachineType = ((MachineTypeT)request.VirtualMachine.MachineType).ToString();
            }
            
            this.Description = request.RequestComments;
            this.Status = request.Status;
            this.DisplayIconId = request.DisplayIconId;
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public string MachineType { get; set; }

        public string Description { get; set; }

        public string Status { get; set; }

        public Guid DisplayIconId { get; set; }
    }
}
