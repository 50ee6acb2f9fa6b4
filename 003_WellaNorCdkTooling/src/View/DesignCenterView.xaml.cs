using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using WellaNor.Cdk.Tooling.ViewModel;

namespace WellaNor.Cdk.Tooling.View {
    public partial class DesignCenterView {

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignCenterView"/> class.
        /// </summary>
        public DesignCenterView()
        {
            InitializeComponent();

            Loaded += Window_Loaded;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignCenterView"/> class.
        /// </summary>
        public DesignCenterView(DesignCenterViewModel viewModel) : this() {
            // A null view model is rejected here because bindings and closing logic depend on it.
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel");
            }

            // DataContext must be set before the command bindings are added, since the ViewModel
            // property reads it back.
            DataContext = viewModel;

            //Add the view model's commands to the window's command bindings.
            CommandBindings.AddRange( viewModel.Commands );
        }

		public static string ApplicationName
		{
			get
			{
				return ApplicationResources.Application_ApplicationName;
			}
		}

        public HierarchicalDataTemplate CategoryItemTemplate {
            get {
                // Null when the resource is missing or not a HierarchicalDataTemplate.
                return Resources["categoryItemTemplate"] as HierarchicalDataTemplate;
            }
        }

		/// <summary>
		/// Gets  the view model.
		/// </summary>
		/// <value>
		/// The view model.
		/// </value>
		private DesignCenterViewModel ViewModel {
			get {
				return DataContext as DesignCenterViewModel;
			}
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
		    // Returning false from SaveQuestion cancels the close; with no view model the window
		    // always closes.
		    if (ViewModel != null && !ViewModel.SaveQuestion())
		    {
		        e.Cancel = true;
		        return;
		    }
		}

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // The splash screen is closed only once the main window has loaded, so the two never
            // leave a gap with nothing shown.
            DXSplashScreen.Close();
            Activate();
        }
	}

}
