/*
 * Holds the form state for changing a machine lease or requesting an extension, for one machine or
 * many. Assigning Machines selects all of them by default. SelectedMachines filters Machines by
 * SelectedMachineIds, and Machine takes the first of those, so both are null when either list is
 * null or empty. CanChangeLease picks the instruction text and hides the reason field when the
 * lease can be changed directly.
 */
#pragma warning disable 1591

namespace WellaNor.Web.SelfService.Models
{
    using System;
    using System.Collections.Generic;
    using System.Linq;    
    using System.Web;
    using WellaNor.ManagementModel;
    using WellaNor.Web.Common.Models;

    public class EditMachineLeaseModel
    {
        private IEnumerable<BaseMachine> machines = null;

        public IEnumerable<BaseMachine> Machines
        {
            get
            {
                return this.machines;
            }

            set
            {
                // Reassigning the same reference keeps the current selection, and assigning null
                // keeps the old SelectedMachineIds; because a new non-null list replaces
                // SelectedMachineIds, ids must be set after Machines to take effect.
                if (value != this.machines)
                {
                    this.machines = value;
                    if (this.machines != null)
                    {
                        this.SelectedMachineIds = this.machines.Select(m => m.VirtualMachine.VirtualMachineID);
                    }
                }
            }
        }

        public BaseMachine Machine
        {
            get
            {
                if (this.SelectedMachines == null)
                {
                    return null;
                }

                return this.SelectedMachines.FirstOrDefault();
            }
        }
        
        public IEnumerable<Guid> SelectedMachineIds { get; set; }

        public IEnumerable<BaseMachine> SelectedMachines
        {
            get
            {
                if (this.Machines != null && this.Machines.Any() && this.SelectedMachineIds != null && this.SelectedMachineIds.Any())
                {
                    // For example, three machines and one matching id give a one-item list.
                    return this.Machines.Where(m => this.SelectedMachineIds.Contains(m.VirtualMachine.VirtualMachineID)).ToList();
                }

                return null;
            }
        }        

        public bool CanChangeLease { get; set; }

        public DateTime NewExpirationDate { get; set; }

        public bool NeverExpires { get; set; }

        public string Reason { get; set; }

        public string Instructions
        {
            get
            {
                return this.CanChangeLease ? Resources.Messages.ChangeLeaseInstructions : Resources.Messages.RequestLeaseExtensionInstructions;
            }
        }

        public bool IsReasonVisible
        {
            get
            {
                return !this.CanChangeLease;
            }
        }

        public bool IsBulk { get; set; }
    }
}
