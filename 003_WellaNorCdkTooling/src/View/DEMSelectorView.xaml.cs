/*
 * Code-behind for the DEM picker dialog. It binds the view model, registers the view model's
 * command bindings on the window, and closes the dialog by copying Result into DialogResult
 * whenever the view model reports a change to it. Selection changes in the list are mirrored into
 * the view model's Selected collection.
 */
namespace WellaNor.Cdk.Tooling.View
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows.Controls;
    using WellaNor.Cdk.Tooling.Model;
    using WellaNor.Cdk.Tooling.ViewModel;

    /// <summary>
    /// Dialog picking worker DEMs to link to a skill.
    /// </summary>
    public partial class DEMSelectorView
    {
        public DEMSelectorView()
        {
            this.InitializeComponent();
        }

        public DEMSelectorView(DEMSelectorViewModel viewModel)
            : this()
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel");
            }

            this.DataContext = viewModel;
            // Registering the bindings on the window lets the routed commands raised inside it
            // reach the view model's handlers.
            this.CommandBindings.AddRange(viewModel.Commands);
            viewModel.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "Result")
                {
                    // Setting DialogResult closes a window shown with ShowDialog and hands the
                    // value to the caller.
                    this.DialogResult = viewModel.Result;
                }
            };
        }

        /// <summary>
        /// The DEMs selected in the list.
        /// </summary>
        public ObservableCollection<DEMViewItem> SelectedWorkflows
        {
            get { return ((DEMSelectorViewModel)this.DataContext).Selected; }
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Applies only the delta of the event, removed items first and then added ones, so
            // Selected follows the list without being rebuilt.
            foreach (DEMViewItem item in e.RemovedItems)
            {
                this.SelectedWorkflows.Remove(item);
            }

            foreach (DEMViewItem item in e.AddedItems)
            {
                this.SelectedWorkflows.Add(item);
            }
        }
    }
}
