/*
 * Builds an activity's design-time view from its XAML, then loads the shared Cdk_Resources
 * dictionary from this assembly and shows its "cdk" entry as the designer's header icon.
 */
using System.Windows;
using System.Windows.Media;
using System.Activities.Presentation;
using System.Activities.Presentation.View;
using System;

namespace WellaNor.Cdk.Activities.Presentation
{
    public partial class GetMachineOwnerDesigner : ActivityDesigner
    {
        public GetMachineOwnerDesigner()
        {
            InitializeComponent();

            var dictionary = (ResourceDictionary)Application.LoadComponent(new System.Uri("WellaNor.Cdk.Activities;component/Presentation/Cdk_Resources.xaml", System.UriKind.Relative));
            Icon = dictionary["cdk"] as DrawingBrush;
        }
    }
}
