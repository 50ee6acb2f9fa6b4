/*
 * Designer for RunProcess that builds its XAML-defined layout and sets the activity icon from the
 * shared CDK resource dictionary.
 */
using System;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Activities.Presentation.View;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WellaNor.Cdk.Activities.Presentation
{
    public partial class RunProcessDesigner : ActivityDesigner
    {
        public RunProcessDesigner()
        {
            InitializeComponent();

            //cache the image object
            ResourceDictionary res = (ResourceDictionary)System.Windows.Application.LoadComponent(new Uri(@"WellaNor.Cdk.Activities;component/Presentation/Cdk_Resources.xaml", UriKind.Relative));
            // The as-cast leaves the designer without an icon if the "cdk" entry is missing or is
            // not a DrawingBrush.
            this.Icon = res["cdk"] as DrawingBrush;
        }
    }
}
