/*
 * Code-behind for the about window: the parameterless constructor only loads the markup, and the
 * other constructor also sets the given view model as the data context, throwing on null.
 */
namespace WellaNor.Cdk.Tooling.View
{
    using System;
    using WellaNor.Cdk.Tooling.ViewModel;

    /// <summary>
    /// Shows the version, copyright and licence message.
    /// </summary>
    public partial class AboutView
    {
        public AboutView()
        {
            this.InitializeComponent();
        }

        public AboutView(AboutViewModel viewModel)
            : this()
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel");
            }

            this.DataContext = viewModel;
        }
    }
}
