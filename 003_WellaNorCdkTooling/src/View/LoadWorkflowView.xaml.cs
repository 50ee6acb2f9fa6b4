namespace WellaNor.Cdk.Tooling.View
{
    using System;
    using WellaNor.Cdk.Tooling.Model;
    using WellaNor.Cdk.Tooling.ViewModel;

    /// <summary>
    /// Dialog listing the repository's unprotected workflows; Ok loads the chosen one.
    /// </summary>
    public partial class LoadWorkflowView
    {
        public LoadWorkflowView()
        {
            this.InitializeComponent();
        }

        public LoadWorkflowView(LoadWorkflowViewModel viewModel)
            : this()
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel");
            }

            this.DataContext = viewModel;
            this.CommandBindings.AddRange(viewModel.Commands);
            viewModel.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "Result")
                {
                    this.DialogResult = viewModel.Result;
                }
            };
        }

        /// <summary>
        /// The workflow chosen, with its XAML loaded by Ok.
        /// </summary>
        public WorkflowViewItem SelectedWorkflow
        {
            get { return ((LoadWorkflowViewModel)this.DataContext).Workflows.CurrentItem as WorkflowViewItem; }
        }
    }
}
