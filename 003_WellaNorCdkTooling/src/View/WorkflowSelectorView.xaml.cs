namespace WellaNor.Cdk.Tooling.View
{
    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;

    using DevExpress.Xpf.Core;
    using WellaNor.Cdk.Tooling.Model;
    using WellaNor.Cdk.Tooling.ViewModel;

    /// <summary>
    /// Implements the interaction logic for the WorkflowSelectorView window.
    /// </summary>
    public partial class WorkflowSelectorView : DXWindow
    {
        /// <summary>
        /// Initializes a new instance of the WorkflowSelectorView class.
        /// </summary>
        public WorkflowSelectorView()
        {
            // Loads the grid and table view declared in the XAML, so it must run before anything
            // touches those controls.
            this.InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the WorkflowSelectorView class.
        /// </summary>
        /// <param name="viewModel">The view model object.</param>
        public WorkflowSelectorView(WorkflowSelectorViewModel viewModel)
            : this()
        {
            if (null == viewModel)
            {
                throw new ArgumentNullException("viewModel");
            }

            // Setting the data context before adding the command bindings lets SelectedDEMs cast
            // it back to the view model; a window built with the parameterless constructor has no
            // data context and that getter fails.
            this.DataContext = viewModel;
            // The view model owns the commands; the window only registers them so routed commands
            // from the grid reach it.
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
        /// Gets the collection of selected DEMs.
        /// </summary>
        public ObservableCollection<WorkflowViewItem> SelectedDEMs
        {
            get
            {
                // Returns the view model's live collection, not a copy, so changes made by the
                // caller show up in the dialog.
                return ((WorkflowSelectorViewModel)this.DataContext).Selected;
            }
        }
    }
}
