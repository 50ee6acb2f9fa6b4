/*
 * Carries what is needed to confirm either cancelling or executing a pending reconfigure request
 * for a machine.
 */
using System;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.SelfService.Models
{
    public class ResolveReconfigureMachineModel
    {
        public ResolveReconfigureMachineModel(BaseMachine virtualMachine, bool isCancel)
        {
            IsCancel = isCancel;
            VirtualMachine = virtualMachine;
        }

        public bool IsCancel { get; set; }
        public BaseMachine VirtualMachine { get; set; }
        /// <summary>
        /// Read from the machine each time, so VirtualMachine must not be null.
        /// </summary>
        public string VirtualMachineName { get { return VirtualMachine.MachineName; } }
        public DateTime? ScheduleDate { get; set; }
        public bool IsNow { get; set; }

        public string Instructions
        {
            get
            {
                // The IsCancel flag chooses between the cancel and execute instruction texts.
                return IsCancel ? Resources.Messages.CancelReconfigureRequestInstructions : Resources.Messages.ExecuteReconfigureRequestInstructions;
            }
        }
    }
}
