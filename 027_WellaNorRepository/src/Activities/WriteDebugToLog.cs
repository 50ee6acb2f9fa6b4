using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using WellaNor.Repository.Activities.Presentation;
using WellaNor.Repository.Tracking;

namespace WellaNor.Repository.Activities
{
    /// <summary>
    /// WriteDebugToLog
    /// </summary>
    [CdkVisible(false)]
    [Designer(typeof(WriteToLogDesigner))]
    [ToolboxBitmap(typeof(WriteDebugToLog), "Presentation.Repo_Toolbox.bmp")]
    public class WriteDebugToLog : CodeActivity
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
            // Passes the message through as is, with no workflow instance suffix.
            Logs.WriteDebug(Message.Get(context));
        }
    }

    /// <summary>
    /// WriteErrorToLog
    /// </summary>
    [Designer(typeof(WriteToLogDesigner))]
    [ToolboxBitmap(typeof(WriteErrorToLog), "Presentation.Repo_Toolbox.bmp")]
    [CdkVisible(false)]
    public class WriteErrorToLog : CodeActivity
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
            Logs.WriteError(Message.Get(context));
        }
    }

    /// <summary>
    /// WriteExceptionToLog
    /// </summary>
    [Designer(typeof(WriteExceptionToLogDesigner))]
    [CdkVisible(false)]
    [ToolboxBitmap(typeof(WriteExceptionToLog), "Presentation.Repo_Toolbox.bmp")]
    public class WriteExceptionToLog : CodeActivity
    {
        /// <summary>
        /// The message
        /// </summary>
        [RequiredArgument]
        public InArgument<string> Message { get; set; }
        /// <summary>
        /// The exception and property provider for specific exception properties.
        /// </summary>
        [RequiredArgument]
        public InArgument<Exception> ExceptionObject { get; set; }
        /// <summary>
        /// When implemented in a derived class, runs the activity’s execution logic.
        /// </summary>
        /// <param name="context"></param>
        protected override void Execute(CodeActivityContext context)
        {
            // The extension is optional, so the activity still logs outside a host that registers
            // it.
            var extension = context.GetExtension<WellaNor.Repository.Activities.Internal.DEMWorkflowExtension>();
            string message = Message.Get(context);
            if (extension != null)
            {
                // Invariant culture keeps the suffix format fixed, for example "Copy failed
                // [Workflow Instance Id=42]".
                message = (String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} [Workflow Instance Id={1}]",
                    message,
                    extension.WorkflowInstanceId));
            }

            // The message passed on carries the instance suffix only when the extension was found.
            Logs.WriteException(message, ExceptionObject.Get(context));
        }
    }

    /// <summary>
    /// WriteInfoToLog
    /// </summary>
    [Designer(typeof(WriteToLogDesigner))]
    [ToolboxBitmap(typeof(WriteInfoToLog), "Presentation.Repo_Toolbox.bmp")]
    [CdkVisible(false)]
    public class WriteInfoToLog : CodeActivity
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
            Logs.WriteInfo(Message.Get(context));
        }
    }
}
