using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using WellaNor.Cdk.Activities.Presentation;
using WellaNor.ManagementModel;
using WellaNor.Repository;
namespace WellaNor.Cdk.Activities {
    /// <summary>
    /// This workflow activity supports the ability to return the name of a machine from the machine guid. 
    /// </summary>
    [Designer(typeof(GetMachineNameDesigner))]
    [ToolboxBitmap(typeof(GetMachineName), "Presentation.Cdk_Toolbox.bmp")]
    public sealed class GetMachineName : CodeActivity {

        #region Properties.
        /// <summary>
        /// The guid identifying the machine.
        /// </summary>
        [RequiredArgument]
        public InArgument<Guid> MachineId { get; set; }

        /// <summary>
        /// The name of the machine.
        /// </summary>
        [RequiredArgument]
        public OutArgument<string> MachineName { get; set; }
        #endregion

        #region Methods.
        #region protected

        /// <summary>
        /// When overridden runs the activity's execution logic.
        /// </summary>
        /// <param name="context">The value of context.</param>
        protected override void Execute( CodeActivityContext context ) {
            var machineId = MachineId.Get( context );

            // load the database context
            ManagementModelEntities entities = ModelContextFactory.CreateModelContext<ManagementModelEntities>();

            // Returns the first match by exact ID; the whole entity is loaded although only the
            // name is used.
            VirtualMachine vm = entities.VirtualMachines.Where(vmn => vmn.VirtualMachineID == machineId && true)
                                                        .FirstOrDefault();
            if (vm == null){
                // A missing machine fails the workflow with its id in the message rather than
                // returning an empty name.
                throw Diagnostics.InvalidOperationException(Messages.CannotFindMachine, machineId);
            }
            
            // The name is passed through as stored, so a null name yields a null output.
            this.MachineName.Set(context, vm.VirtualMachineName);
        }

        #endregion protected
        #endregion
    }
}
