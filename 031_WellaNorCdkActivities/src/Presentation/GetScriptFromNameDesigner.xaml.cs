/*
 * Design-time view whose only logic is setting its header icon from the shared Cdk_Resources
 * dictionary.
 */
using System.Windows;
using System.Windows.Media;
using System.Activities.Presentation;
using System.Activities.Presentation.View;
using System;

namespace WellaNor.Cdk.Activities.Presentation
{
    public partial class GetScriptFromNameDesigner : ActivityDesigner
    {
        public GetScriptFromNameDesigner()
        {
            InitializeComponent();

            // The relative component URI points into the WellaNor.Cdk.Activities assembly, where
            // the dictionary must exist as a resource.
            var dictionary = (ResourceDictionary)Application.LoadComponent(new System.Uri("WellaNor.Cdk.Activities;component/Presentation/Cdk_Resources.xaml", System.UriKind.Relative));
            Icon = dictionary["cdk"] as DrawingBrush;
        }
    }
}
