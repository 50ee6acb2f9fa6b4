using System;
using System.Activities;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using WellaNor.Cdk.Activities.Presentation;
using WellaNor.ManagementModel;
using WellaNor.Repository;
using Microsoft.VisualBasic.Activities;
namespace WellaNor.Cdk.Activities {
    /// <summary>
    /// The LogMachineEvent workflow activity provides the ability to insert custom messages that are associated with a machine.  
    /// To mark a machine event activity as applicable, use Repository.ActivityDependency mark the applicable status.  Log messages
    /// will be displayed on the machine status page associated with the specified machine.
    /// </summary>
    [Designer(typeof(LogMachineEventDesigner))]
    [ToolboxBitmap(typeof(LogMachineEvent), "Presentation.Cdk_Toolbox.bmp")]
    public sealed class LogMachineEvent : CodeActivity, IValueConverter {
        /// <summary>
        /// The designer shows severities without the "UserLogSeverity." prefix; ConvertBack adds it
        /// again, e.g. "Warning" becomes the expression "UserLogSeverity.Warning".
        /// </summary>
        private const string TypeRemove = "UserLogSeverity.";
        private const string TypeAdd = "UserLogSeverity.{0}";

        /// <summary>
        /// The guid identifying the machine to receive custom logging.
        /// </summary>
        [RequiredArgument]
        public InArgument<Guid> MachineId { get; set; }

        /// <summary>
        /// The text of the message to be logged.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> Message { get; set; }

        /// <summary>
        /// The severity of the message.
        /// </summary>
        [RequiredArgument]
        public InArgument<UserLogSeverity> MessageType { get; set; }

        /// <summary>
        /// Messages the types.
        /// </summary>
        /// <returns>A collection of message types</returns>
        public ReadOnlyCollection<string> MessageTypes() {
            // Supplies the names offered to the designer's severity list; they must match the enum
            // member names ConvertBack builds expressions from.
            return new ReadOnlyCollection<string>( Enum.GetNames( typeof( UserLogSeverity ) ) );
        }

        #region IValueConverter Members

        /// <summary>
        /// Converts the value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object Convert( object value, Type targetType, object parameter, CultureInfo culture ) {
            // Only a Visual Basic value expression can be shown as a plain name; any other
            // expression kind yields null, leaving the designer selection empty.
            System.Activities.Presentation.Model.ModelItem model = value as System.Activities.Presentation.Model.ModelItem;
            if ( model != null ) {
                System.Activities.InArgument<UserLogSeverity> messageType = model.GetCurrentValue() as System.Activities.InArgument<UserLogSeverity>;
                if ( messageType != null ) {
                    System.Activities.Activity<UserLogSeverity> expression = messageType.Expression;
                    VisualBasicValue<UserLogSeverity> visual = expression as VisualBasicValue<UserLogSeverity>;
                    if ( visual != null ) {
                        return visual.ExpressionText.Replace( TypeRemove, string.Empty );
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture ) {
            if ( value == null ) {
                return null;
            }
            string message = (string)value;
            // The culture only matters for formatting; the selected name is inserted as is, so an
            // unknown name produces an expression that fails when the workflow is compiled.
            VisualBasicValue<UserLogSeverity> basicExpression = new VisualBasicValue<UserLogSeverity> (string.Format(culture, TypeAdd, message));
            return new System.Activities.InArgument<UserLogSeverity>(basicExpression);
        }

        #endregion IValueConverter Members

        /// <summary>
        /// When overridden runs the activity's execution logic.
        /// </summary>
        /// <param name="context">The value of context.</param>
        protected override void Execute( CodeActivityContext context ) {
            // Everything below runs against a fresh context per execution, so nothing is cached
            // between calls.
            var machineId = MachineId.Get( context );

            // load the database context
            ManagementModelEntities entities = ModelContextFactory.CreateModelContext<ManagementModelEntities>();

            // find the machine
            var machine = entities.VirtualMachines.Where(vm => vm.VirtualMachineID == machineId && true)
                                     .Select(vm => new {MachineName = vm.VirtualMachineName,
                                                        UserName = vm.Owner == null ? null : vm.Owner.UserName,
                                                    Group = vm.HostReservation == null ? null : vm.HostReservation.ProvisioningGroup})
                                     .FirstOrDefault();
            
            // throw if machine cannot be found
            if ( machine == null ) {
                // A missing machine is reported with its id; a machine is found only by exact ID
                // match.
                throw Diagnostics.InvalidOperationException(Messages.CannotFindMachine, machineId);
            }

            // throw if user is empty
            if (string.IsNullOrEmpty(machine.UserName)) {
                // An event is logged for the machine's owner, so a machine without an owner name
                // cannot be logged against and fails rather than writing an ownerless entry.
                throw Diagnostics.InvalidOperationException(Messages.CannotFindMachineOwner, machineId.ToString());
            }
            
            // create a log
            UserLog log = new UserLog {
                ProvisioningGroup = machine.Group,
                Timestamp = DateTime.UtcNow,
                UserName = machine.UserName,
                Message = string.Format(CultureInfo.InvariantCulture, Messages.LogMachineEventMessage, machine.MachineName, Message.Get(context)),
                Type = (byte)MessageType.Get(context)
            };

            // The log row is saved immediately; if SaveChanges fails the event is lost and the
            // exception surfaces to the workflow.
            entities.AddToUserLogs( log );
            entities.SaveChanges();
        }
    }
}
