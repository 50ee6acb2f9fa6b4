/*
 * Design-time view whose constructor builds the XAML content, then loads the assembly's shared
 * Cdk_Resources dictionary and uses its "cdk" DrawingBrush as the header icon, as the other
 * activity designers here do.
 */
using System.Windows;
using System.Windows.Media;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using Microsoft.VisualBasic.Activities;

namespace WellaNor.Cdk.Activities.Presentation
{
    public partial class SetWorkflowResultDesigner : ActivityDesigner
    {
        public SetWorkflowResultDesigner()
        {
            InitializeComponent();

            var dictionary = (ResourceDictionary)Application.LoadComponent(new System.Uri("WellaNor.Cdk.Activities;component/Presentation/Cdk_Resources.xaml", System.UriKind.Relative));
            Icon = dictionary["cdk"] as DrawingBrush;
        }
    }
}
