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
    public partial class InvokeSshCommandDesigner : ActivityDesigner
    {
        /// <summary>
        /// Loads the shared resource dictionary to get the "cdk" icon; if the key is missing or not
        /// a DrawingBrush, Icon becomes null.
        /// </summary>
        public InvokeSshCommandDesigner()
        {
            this.InitializeComponent();

            //cache the image object

            ResourceDictionary res = (ResourceDictionary)System.Windows.Application.LoadComponent(new Uri(@"WellaNor.Cdk.Activities;component/Presentation/Cdk_Resources.xaml", UriKind.Relative));

            this.Icon = res["cdk"] as DrawingBrush;
        }

        /// <summary>
        /// Typing the box as a string-to-string dictionary makes the designer check the entered
        /// expression against that type.
        /// </summary>
        private void VariablesBoxLoaded(object sender, RoutedEventArgs e)
        {
            //the expression type of the dictionary, this is important to tell the expression textbox what kind of type we are expecting
            ((ExpressionTextBox) sender).ExpressionType = typeof (Dictionary<string, string>);
        }
    }
}
