/*
 * Designer code-behind that takes its icon from the "cdk" brush in the shared Cdk resource
 * dictionary, which is loaded from the assembly.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.CodeDom.Compiler;

namespace WellaNor.Cdk.Activities.Presentation
{
    public partial class GetMachineNameDesigner
    {
        public GetMachineNameDesigner()
        {
            InitializeComponent();
            var resourceDictionaryUri = new Uri("WellaNor.Cdk.Activities;component/Presentation/Cdk_Resources.xaml", UriKind.Relative);
            var resourceDictionary = (ResourceDictionary)Application.LoadComponent(resourceDictionaryUri);
            Icon = resourceDictionary["cdk"] as DrawingBrush;
        }
    }
}
