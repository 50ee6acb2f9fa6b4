/*
 * Designer that builds its XAML layout, takes its icon from the shared CDK resource dictionary,
 * and types the To expression box once that box loads.
 */
using System;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Activities.Presentation.View;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WellaNor.Cdk.Activities.Presentation
{
    public partial class SendEmailDesigner : ActivityDesigner
    {
        public SendEmailDesigner()
        {
            this.InitializeComponent();

            //cache the image object

            ResourceDictionary res = (ResourceDictionary)System.Windows.Application.LoadComponent(new Uri(@"WellaNor.Cdk.Activities;component/Presentation/Cdk_Resources.xaml", UriKind.Relative));

            this.Icon = res["cdk"] as DrawingBrush;
        }
        /// <summary>
        /// Given an ExpressionTextBox sender, setting ExpressionType to IEnumerable&lt;string&gt;
        /// makes the box expect a sequence of strings; any other sender is ignored.
        /// </summary>
        private void ToBox_Loaded(object sender, RoutedEventArgs e)
        {
            var exp = sender as ExpressionTextBox;
            if (exp != null)
                exp.ExpressionType = typeof (IEnumerable<string>);
        }
    }
}
