using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
namespace WellaNor.Cdk.Activities.Presentation {
    /// <summary>
    /// <para>The designer for CDK compliant Visual Studio activities.</para>
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public partial class InitializeOperationDesigner {
        /// <summary>
        /// Initializes a new instance of the <see cref="InitializeOperationDesigner"/> class.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        public InitializeOperationDesigner() {
            // Same icon loading as the other designers, so all activities in this library show one
            // shared toolbox icon.
            InitializeComponent();
            Uri resourceLocater = new Uri("WellaNor.Cdk.Activities;component/Presentation/Cdk_Resources.xaml", UriKind.Relative);
            ResourceDictionary resourceDictionary = (ResourceDictionary)Application.LoadComponent(resourceLocater);
            Icon = resourceDictionary["cdk"] as DrawingBrush;
        }

        /// <summary>
        /// Handles the Loaded event of the ArgumentsBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void ArgumentsBox_Loaded(object sender, RoutedEventArgs e) {
            // The Arguments box lives inside a data template, so its expression type is set in
            // code when it loads; only a Dictionary<string, string> expression is accepted,
            // matching the activity's out argument.
            System.Activities.Presentation.View.ExpressionTextBox box = sender as System.Activities.Presentation.View.ExpressionTextBox;
            if (box != null) {
                box.ExpressionType = typeof(Dictionary<string, string>);
            }
        }
    }
}
