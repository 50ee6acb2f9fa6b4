using System;
using System.CodeDom.Compiler;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
namespace WellaNor.Cdk.Activities.Presentation {
    /// <summary>
    /// <para>The designer for CDK compliant Visual Studio activities.</para>
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public partial class CleanupOperationDesigner {
        /// <summary>
        /// Initializes a new instance of the <see cref="CleanupOperationDesigner"/> class.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        public CleanupOperationDesigner() {
            // The icon is loaded after InitializeComponent from the shared resource dictionary; if
            // the "cdk" entry is missing or is not a DrawingBrush, Icon is simply left null.
            InitializeComponent();
            Uri resourceLocater = new Uri("WellaNor.Cdk.Activities;component/Presentation/Cdk_Resources.xaml", UriKind.Relative);
            ResourceDictionary resourceDictionary = (ResourceDictionary)Application.LoadComponent(resourceLocater);
            Icon = resourceDictionary["cdk"] as DrawingBrush;
        }
    }
}
