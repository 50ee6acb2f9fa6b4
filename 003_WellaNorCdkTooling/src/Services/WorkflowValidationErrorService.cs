namespace WellaNor.Cdk.Tooling.Services
{
    using System;
    using System.Activities.Presentation.Validation;
    using System.Collections.Generic;
    using WellaNor.Cdk.Tooling.ViewModel;

    /// <summary>
    /// Provides a service to show validation errors as part of validating a workflow.
    /// </summary>
    public class WorkflowValidationErrorService : IValidationErrorService
    {
        private DesignCenterViewModel viewModel;

        /// <summary>
        /// Initializes a new instance of the WorkflowValidationErrorService class.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="viewModel"/> is null.</exception>
        public WorkflowValidationErrorService(DesignCenterViewModel viewModel)
        {
            // The view model is required because every call to ShowValidationErrors writes into
            // its Errors collection.
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel");
            }

            this.viewModel = viewModel;
        }

        /// <summary>
        /// Called when validation errors are encountered while loading or executing a workflow.
        /// </summary>
        /// <param name="errors">The errors found validating the workflow.</param>
        public void ShowValidationErrors(IList<ValidationErrorInfo> errors)
        {
            // The previous errors are replaced, not appended to, so an empty list clears what was
            // shown. The list is cleared before errors is enumerated, so a null argument empties
            // it and then throws.
            this.viewModel.Errors.Clear();
            foreach (ValidationErrorInfo error in errors)
            {
                this.viewModel.Errors.Add(error);
            }
        }
    }
}
