/*
 * Design-time view that shows the shared "cdk" icon and, as each of four expression boxes loads,
 * fixes the type its expression must evaluate to, using PowerShell's PSObject and ErrorRecord
 * collections for two of them.
 */
using System.Windows;
using System.Windows.Media;
using System.Activities.Presentation;
using System.Activities.Presentation.View;
using System.Management.Automation;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace WellaNor.Cdk.Activities.Presentation
{
    public partial class InvokePowerShellDesigner : ActivityDesigner
    {
        public InvokePowerShellDesigner()
        {
            InitializeComponent();

            var dictionary = (ResourceDictionary)Application.LoadComponent(new System.Uri("WellaNor.Cdk.Activities;component/Presentation/Cdk_Resources.xaml", System.UriKind.Relative));
            Icon = dictionary["cdk"] as DrawingBrush;
        }

        /// <summary>
        /// Collection&lt;PSObject&gt; is what PowerShell.Invoke returns for pipeline output.
        /// </summary>
        void OutputBoxLoaded(object sender, RoutedEventArgs e)
        {
            var box = sender as ExpressionTextBox;
            box.ExpressionType = typeof(Collection<PSObject>);
        }

        /// <summary>
        /// Typed as non-generic IEnumerable, so any sequence of any element type passes.
        /// </summary>
        void InputBoxLoaded(object sender, RoutedEventArgs e)
        {
            var box = sender as ExpressionTextBox;
            box.ExpressionType = typeof(System.Collections.IEnumerable);
        }

        void ArgumentsBoxLoaded(object sender, RoutedEventArgs e)
        {
            var box = sender as ExpressionTextBox;
            box.ExpressionType = typeof(IEnumerable<string>);
        }

        /// <summary>
        /// ErrorRecord is the type PowerShell uses for each non-terminating pipeline error.
        /// </summary>
        void ErrorsBoxLoaded(object sender, RoutedEventArgs e)
        {
            var box = sender as ExpressionTextBox;
            box.ExpressionType = typeof(Collection<ErrorRecord>);
        }
    }
}
