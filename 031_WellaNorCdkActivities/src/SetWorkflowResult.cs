using System;
using System.Collections.ObjectModel;
using System.Activities;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;
using System.Activities.Presentation.Model;
using Microsoft.VisualBasic.Activities;
using System.Drawing;
using WellaNor.Repository;
using WellaNor.ManagementModel;
using WellaNor.Cdk.Activities.Presentation;

namespace WellaNor.Cdk.Activities
{
	/// <summary>
	/// <para>The possible states of a workflow.</para>
	/// </summary>
	public enum WorkflowState
	{
		/// <summary>
		/// The workflow has completed with a failed state.
		/// </summary>
		Failed,
		/// <summary>
		/// The workflow has completed normally.
		/// </summary>
		Complete
	}

	/// <summary>
	/// <para>Changes the state a machine is in if only in the context of the workflow.</para>
	/// </summary>
	[Designer(typeof(SetWorkflowResultDesigner))]
    [ToolboxBitmap(typeof(SetWorkflowResult), "Presentation.Cdk_Toolbox.bmp")]
	public sealed class SetWorkflowResult : CodeActivity, IValueConverter
	{
		/// <summary>
		/// Prefix stripped for display: "WorkflowState.Failed" is shown as "Failed".
		/// </summary>
		private const string SeverityRemove = "WorkflowState.";
		/// <summary>
		/// Format used to rebuild the expression: "Complete" becomes "WorkflowState.Complete".
		/// </summary>
		private const string SeverityAdd = "WorkflowState.{0}";

		/// <summary>
		/// ID of the workflow to be acted upon.
		/// </summary>
        [RequiredArgument]
		public InArgument<Guid> WorkflowId { get; set; }

		/// <summary>
		/// The result of the current workflow.
		/// </summary>
		[RequiredArgument]
		public InArgument<WorkflowState> NextState { get; set; }

		/// <summary>
		/// Gets collection of the workflow states.
		/// </summary>
		/// <returns>The collection.</returns>
		public ReadOnlyCollection<string> WorkflowStates()
		{
			// Names follow the enum's declaration order, Failed then Complete, so a designer list
			// shows them in that order.
			return new ReadOnlyCollection<string>(Enum.GetNames(typeof (WorkflowState)));
		}

		/// <summary>
		/// COnverts current state to visual basic representation.
		/// </summary>
		/// <param name="value">Current state.</param>
		/// <param name="targetType">Target type.</param>
		/// <param name="parameter">Param argument.</param>
		/// <param name="culture">Culture info.</param>
		/// <returns>State in the converted format.</returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Handles only a ModelItem wrapping an InArgument whose expression is a
			// VisualBasicValue; anything else yields null, which leaves the picker empty.
			var vale = value as ModelItem;
			if (vale != null)
			{
				var vara = vale.GetCurrentValue() as InArgument<WorkflowState>;
				if (vara != null)
				{
					var expr = vara.Expression;
					var vbValue = expr as VisualBasicValue<WorkflowState>;
					// Replace strips every occurrence of the prefix, not only a leading one.
					if (vbValue != null)
						return vbValue.ExpressionText.Replace(SeverityRemove, string.Empty);
				}
			}

			return null;
		}

		/// <summary>
		/// Converts back a value.
		/// </summary>
		/// <param name="value">Value to convert back.</param>
		/// <param name="targetType">Type of target.</param>
		/// <param name="parameter">Param type.</param>
		/// <param name="culture">Culture info.</param>
		/// <returns>Value converted back.</returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null selection clears the argument instead of producing an expression.
			if (value == null)
				return null;

			// The cast throws if the designer passes anything other than a string.
			var expressionText = (string)value;

			// The text is not checked against the enum names here; an unknown name only fails when
			// the VB expression is compiled.
			var v = new VisualBasicValue<WorkflowState>(string.Format(culture, SeverityAdd, expressionText));
			return new InArgument<WorkflowState>(v);
		}

		/// <summary>
		/// Sets a machine state.
		/// </summary>
		/// <param name="context">Activity execution context.</param>
		protected override void Execute(CodeActivityContext context)
		{
			var workflowId = WorkflowId.Get(context);

			ManagementModelEntities model = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
		    // The state is stored as its enum name, for example "Failed", not as its number;
		    // renaming enum members changes the stored strings.
		    ChangeStateRequest state = new ChangeStateRequest()
		                                   {
		                                       NextState = NextState.Get(context).ToString(),
		                                       WorkflowID = workflowId
		                                   };
            model.AddToChangeStateRequests(state);
			// Each execution adds a new request and never updates an earlier one, so running twice
			// records two requests for the workflow.
			model.SaveChanges();
		}
	}

	/// <summary>
	/// Defines possible message categories.
	/// </summary>
	public enum MessageCategory
	{
		/// <summary>
		/// Signifies a debug category.
		/// </summary>
		Debug,
		/// <summary>
		/// Signifies an error category.
		/// </summary>
		Error,
		/// <summary>
		/// Signifies an information category.
		/// </summary>
		Info,
		/// <summary>
		/// Signifies a trace category.
		/// </summary>
		Trace
	}
}
