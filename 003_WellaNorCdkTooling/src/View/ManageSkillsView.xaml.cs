/*
 * Code-behind for the skill management dialog. It binds the view model, registers the view model's
 * command bindings on the window, and closes the window when Result changes. The two selection
 * handlers keep the view model's SelectedDEMs and SelectedWorkflows equal to what the two lists
 * show as selected.
 */
namespace WellaNor.Cdk.Tooling.View
{
    using System;
    using System.Windows.Controls;
    using WellaNor.Cdk.Tooling.Model;
    using WellaNor.Cdk.Tooling.ViewModel;

    /// <summary>
    /// Dialog creating and deleting skills and linking them to DEMs and workflows.
    /// </summary>
    public partial class ManageSkillsView
    {
        /// <summary>
        /// Kept apart from DataContext so the selection handlers can reach the view model without a
        /// cast.
        /// </summary>
        private readonly ManageSkillsViewModel viewModel;

        public ManageSkillsView()
        {
            this.InitializeComponent();
        }

        public ManageSkillsView(ManageSkillsViewModel viewModel)
            : this()
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel");
            }

            this.viewModel = viewModel;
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

        private void OnDEMSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Rebuilds the collection from the list's whole SelectedItems instead of applying the
            // event's delta, so it can't drift from the list.
            this.viewModel.SelectedDEMs.Clear();
            foreach (DEMViewItem item in this.demList.SelectedItems)
            {
                this.viewModel.SelectedDEMs.Add(item);
            }
        }

        private void OnWorkflowSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same full rebuild as for DEMs, taken from the workflow list's current selection.
            this.viewModel.SelectedWorkflows.Clear();
            foreach (WorkflowViewItem item in this.workflowList.SelectedItems)
            {
                this.viewModel.SelectedWorkflows.Add(item);
            }
        }
    }
}
