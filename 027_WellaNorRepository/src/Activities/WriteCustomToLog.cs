using System;
using System.Activities;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Windows.Data;
using WellaNor.Repository.Activities.Presentation;
using WellaNor.Repository.Tracking;
using Microsoft.VisualBasic.Activities;
using System.Activities.Presentation.Model;
using System.Collections.ObjectModel;

namespace WellaNor.Repository.Activities
{
    /// <summary>
    /// WriteCustomToLog
    /// </summary>
    [ToolboxBitmap(typeof(WriteCustomToLog), "Presentation.Repo_Toolbox.bmp")]
    [Designer(typeof(WriteCustomToLogDesigner))]
    [CdkVisible(false)]
    public class WriteCustomToLog : CodeActivity, IValueConverter
    {
        /// <summary>
        /// The designer shows bare member names, so this prefix is stripped for display and
        /// restored on the way back.
        /// </summary>
        private const string SeverityRemove = "TraceEventType.";
        private const string SeverityAdd = "TraceEventType.{0}";
        /// <summary>
        /// The message
        /// </summary>
        [RequiredArgument]
        public InArgument<string> Message { get; set; }
        /// <summary>
        /// Gets and sets the Category value.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> Category { get; set; }
        /// <summary>
        /// Gets and sets the Severity value.
        /// </summary>
        [RequiredArgument]
        public InArgument<TraceEventType> Severity { get; set; }
        /// <summary>
        /// Gets a list of TraceEventType values
        /// </summary>
        /// <returns>Returns the TraceEventType severity options as a ReadOnlyCollection.</returns>
        public ReadOnlyCollection<string> SeverityTypes()
        {
            // Names come from the enum itself, so the list follows TraceEventType with no manual
            // upkeep.
            return new ReadOnlyCollection<string>(System.Enum.GetNames(typeof(TraceEventType)));
        }

        /// <summary>
        /// Converts a Severity ModelItem and returns its VisualBasic Expression as a string.
        /// </summary>
        /// <param name="value">The ModelItem reprensentation of the Severity</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var item = value as ModelItem;
            if (item != null)
            {
                // Null for a ModelItem that holds no InArgument of TraceEventType, and then the
                // converter returns null.
                var arg = item.GetCurrentValue() as InArgument<TraceEventType>;
                if (arg != null)
                {
                    var valexpr = arg.Expression;
                    // Only Visual Basic expressions are recognised; any other expression kind
                    // shows as null in the designer.
                    var valuecsharp = valexpr as VisualBasicValue<TraceEventType>;
                    if (valuecsharp != null)
                        return valuecsharp.ExpressionText.Replace(SeverityRemove, string.Empty);

                }
            }
            return null;
        }

        /// <summary>
        /// Converts the Visual Basic Expression string into a VisualBasicValue for the ModelItem value.
        /// </summary>
        /// <param name="value">The value</param>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A cleared selection yields no argument instead of an expression built on empty text.
            if (value == null)
                return null;

            // The cast throws if the editor binds a non-string value.
            string text = (string)value;
            // "Warning" becomes the expression text "TraceEventType.Warning", which is the inverse
            // of Convert.
            VisualBasicValue<TraceEventType> expr = new VisualBasicValue<TraceEventType>(
                 string.Format(culture, SeverityAdd, text));

            return new InArgument<TraceEventType>(expr);
        }
        /// <summary>
        /// When implemented in a derived class, runs the activity’s execution logic.
        /// </summary>
        /// <param name="context"></param>
        protected override void Execute(CodeActivityContext context)
        {
            // Category and message go through unchanged; severity decides the log level.
            Logs.WriteCustom(Severity.Get(context), Category.Get(context), Message.Get(context));
        }

    }

	/// <summary>
    /// WriteTraceToLog
    /// </summary>
    [CdkVisible(false)]
    [Designer(typeof(WriteToLogDesigner))]
    [ToolboxBitmap(typeof(WriteTraceToLog), "Presentation.Repo_Toolbox.bmp")]
    public class WriteTraceToLog : CodeActivity
    {
        /// <summary>
        /// The message
        /// </summary>
        [RequiredArgument]
        public InArgument<string> Message { get; set; }
        /// <summary>
        /// When implemented in a derived class, runs the activity’s execution logic.
        /// </summary>
        /// <param name="context"></param>
        protected override void Execute(CodeActivityContext context)
        {
            Logs.WriteTrace(Message.Get(context));
        }
    }
}
