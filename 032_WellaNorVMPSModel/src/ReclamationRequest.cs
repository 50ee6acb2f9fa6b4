using WellaNor.Common.Enums;
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class ReclamationRequest : RequestWithAudit
    {
        VirtualMachine _vm;
        public ReclamationRequest()
        {
            // Every request built through this constructor starts as a reclaim request.
            this.Type = RequestType.Reclamation;
        }

        /// <summary>
        /// This property has no DataMember, so the machine object itself is not part of the data
        /// contract.
        /// </summary>
        public VirtualMachine VirtualMachine
        {
            get { return this._vm; }
            // Assigning a machine copies its identifiers onto the request. Assigning null keeps
            // the previously copied identifiers.
            set
            {
                this._vm = value;
                if (this._vm != null)
                {
                    VirtualMachineID = _vm.ID;   
                    this.GroupID = _vm.GroupID;
                    this.HostID = _vm.HostID;
                    this.VirtualMachineTemplateID = _vm.TemplateID;
                    this.VirtualMachineName = _vm.Name;
                }
            }
        }

        #region Hidden Properties

        /// <summary>
        /// The time, in hours, for an basic workflow to timeout when the VM owner hasn't responded to manager notification.
        /// Valid values are:
        ///  - 1
        ///  - 24
        ///  - Any valid non-zero floating point value, in hours.
        /// </summary>
        public static readonly string HiddenProperty_BasicWorkflowNoResponseTimeout = "Reclamation.Timeout.ReclaimVMTimeout";

        /// <summary>
        /// The time, in hours, for an basic workflow to finally timeout when the VM owner hasn't responded to manager notification.
        /// Valid values are:
        ///  - 168 = 1 week
        ///  - Any valid non-zero floating point value for delay, in hours.
        /// </summary>
        public static readonly string HiddenProperty_BasicWorkflowExpireDelay = "Reclamation.Timeout.ReclaimVMTimeoutExpireDelay";

        /// <summary>
        /// The time, in hours, for a forced workflow to finally timeout when the manager hasn't responded to user notification.
        /// Valid values are:
        ///  - 8, 24, 168
        ///  - Any valid non-zero floating point value for timeout, in hours.
        /// </summary>
        public static readonly string HiddenProperty_ForcedWorkflowExpireDelay = "Reclamation.Timeout.ReclaimVMTimeoutForcedDelay";

        /// <summary>
        /// Like the timeout entries above, this is the name of a hidden property, not its value.
        /// </summary>
        public static readonly string HiddenProperty_SendNotificationsToPGM = "Reclamation.Notification.NotifyPGM";

        #endregion
    }
}
