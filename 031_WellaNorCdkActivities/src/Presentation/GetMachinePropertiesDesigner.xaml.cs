/*
 * Design-time view that shows the shared "cdk" icon and, once an expression box loads, makes it
 * expect a string-to-string dictionary.
 */
using System.Windows;
using System.Windows.Media;
using System.Activities.Presentation;
using System.Activities.Presentation.View;
using System.Collections.Generic;

namespace WellaNor.Cdk.Activities.Presentation
{
    public partial class GetMachinePropertiesDesigner : ActivityDesigner
    {
        public GetMachinePropertiesDesigner()
        {
            InitializeComponent();

            var dictionary = (ResourceDictionary)Application.LoadComponent(new System.Uri("WellaNor.Cdk.Activities;component/Presentation/Cdk_Resources.xaml", System.UriKind.Relative));
            Icon = dictionary["cdk"] as DrawingBrush;
        }

        /// <summary>
        /// Sets the expression type when the box loads, so the editor checks entries against
        /// Dictionary&lt;string, string&gt;; sender must be an ExpressionTextBox.
        /// </summary>
        void PropertiesBoxLoaded(object sender, RoutedEventArgs e)
        {
            var box = sender as ExpressionTextBox;
            box.ExpressionType = typeof(Dictionary<string, string>);
        }
    }
}
