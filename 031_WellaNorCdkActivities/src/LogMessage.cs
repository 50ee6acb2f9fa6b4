using System;
using System.Activities;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Windows.Data;
using WellaNor.Cdk.Activities.Presentation;
using WellaNor.Common.Tracking;
using WellaNor.ManagementModel;
using WellaNor.Repository;
using Microsoft.VisualBasic.Activities;
namespace WellaNor.Cdk.Activities {
    /// <summary>
    /// The LogMessage activity provides the ability to insert custom messages that are associated with a machine workflow.
    /// Log messages will be displayed on the General Status page of a machine.
    /// </summary>
    [Designer(typeof(LogMessageDesigner))]
    [ToolboxBitmap(typeof(LogMessage), "Presentation.Cdk_Toolbox.bmp")]
    public sealed class LogMessage : CodeActivity, IValueConverter {
        /// <summary>
        /// The designer shows TraceEventType names without their prefix; ConvertBack restores it,
        /// e.g. "Error" becomes "TraceEventType.Error".
        /// </summary>
        private const string SeverityRemove = "TraceEventType.";
        private const string SeverityAdd = "TraceEventType.{0}";

        /// <summary>
        /// The text of the message to be logged.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> Message { get; set; }

        /// <summary>
        /// The category for the message.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> MessageCategory { get; set; }

        /// <summary>
        /// The severity of the message.
        /// </summary>
        [RequiredArgument]
        public InArgument<TraceEventType> MessageSeverity { get; set; }

        /// <summary>
        /// Messages the types.
        /// </summary>
        /// <returns>A collection of message types</returns>
        public ReadOnlyCollection<string> CategoryTypes() {
            // Names come from the MessageCategory enum and populate the designer's category list;
            // the argument itself stays a free string.
            return new ReadOnlyCollection<string>( Enum.GetNames( typeof( MessageCategory ) ) );
        }

        /// <summary>
        /// Messages the types.
        /// </summary>
        /// <returns>A collection of message types</returns>
        public ReadOnlyCollection<string> SeverityTypes() {
            // Lists every TraceEventType name, including activity-tracing values such as Start and
            // Stop, for the severity picker.
            return new ReadOnlyCollection<string>( Enum.GetNames( typeof( TraceEventType ) ) );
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
            // Only a Visual Basic value expression is converted back to a bare name; anything
            // else, such as a variable reference, shows nothing.
            System.Activities.Presentation.Model.ModelItem model = value as System.Activities.Presentation.Model.ModelItem;
            if ( model != null ) {
                System.Activities.InArgument<TraceEventType> severity = model.GetCurrentValue() as System.Activities.InArgument<TraceEventType>;
                if ( severity != null ) {
                    System.Activities.Activity<TraceEventType> expression = severity.Expression;
                    VisualBasicValue<TraceEventType> visual = expression as VisualBasicValue<TraceEventType>;
                    if ( visual != null ) {
                        return visual.ExpressionText.Replace( SeverityRemove, string.Empty );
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
            string severity = (string)value;
            // The selected name is wrapped in a new Visual Basic expression; an arbitrary string
            // here would only fail when the expression is compiled.
            VisualBasicValue<TraceEventType> messageBasicExpression = new VisualBasicValue<TraceEventType> ( string.Format ( culture, SeverityAdd, severity ) );
            return new System.Activities.InArgument<TraceEventType>(messageBasicExpression);
        }

        #endregion IValueConverter Members

        #region Protected Methods

        /// <summary>
        /// Executes this activity and logs a new entry into the log file.
        /// </summary>
        /// <param name="context">The code activity context.</param>
        protected override void Execute(CodeActivityContext context) {
            // Severity and category are evaluated at run time, so expressions bound in the
            // designer are honored, not only picked constants.
            Logs.WriteToLog( MessageSeverity.Get(context), this.MessageCategory.Get(context), Message.Get(context) );
        }

        #endregion ProtectedMethods
    }


    /// <summary>
    /// Class displays localized Log Category names in the designer window
    /// </summary>
    public class LogMessageCategoryConverter : IValueConverter {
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
            // Categories are stored as string literals, so only a Literal<string> expression is
            // shown; other expressions display as empty.
            System.Activities.Presentation.Model.ModelItem model = value as System.Activities.Presentation.Model.ModelItem;
            if (model != null) {
                System.Activities.InArgument<string> messageCategory = model.GetCurrentValue() as System.Activities.InArgument<string>;
                if ( messageCategory != null ) {
                    System.Activities.Activity<string> expression = messageCategory.Expression;
                    System.Activities.Expressions.Literal<string> visual = expression as System.Activities.Expressions.Literal<string>;
                    if ( visual != null ) {
                        return visual.Value;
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
            string category = (string)value;
            // The chosen category becomes a literal string argument, which Convert can read back
            // as Literal<string>.
            return new System.Activities.InArgument<string>(category);
        }

        #endregion IValueConverter Members
    }
}
