/*
 * Designer code-behind that loads the shared Cdk resource dictionary to set the "cdk" icon. It
 * also gives two expression boxes their expected expression types when they load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Activities.Presentation.View;
using System.Management.Automation;
using System.Windows;
using System.Windows.Media;

namespace WellaNor.Cdk.Activities.Presentation
{
    public partial class ExecutePowerShellScriptDesigner
    {
        public ExecutePowerShellScriptDesigner()
        {
            InitializeComponent();
            var resourceDictionaryUri = new Uri("WellaNor.Cdk.Activities;component/Presentation/Cdk_Resources.xaml", UriKind.Relative);
            var resourceDictionary = (ResourceDictionary)Application.LoadComponent(resourceDictionaryUri);
            Icon = resourceDictionary["cdk"] as DrawingBrush;
        }

        /// <summary>
        /// Makes the expression editor type-check its input as IDictionary&lt;string, string&gt;.
        /// </summary>
        private void ArgumentsBoxLoaded(object sender, RoutedEventArgs e)
        {
            ((ExpressionTextBox)sender).ExpressionType = typeof(IDictionary<string, string>);
        }

        /// <summary>
        /// Makes the editor expect a PowerShell output collection of PSObject.
        /// </summary>
        private void OutputBoxLoaded(object sender, RoutedEventArgs e)
        {
            ((ExpressionTextBox)sender).ExpressionType = typeof(Collection<PSObject>);
        }
    }
}
