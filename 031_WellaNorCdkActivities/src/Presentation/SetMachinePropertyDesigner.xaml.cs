/*
 * Design-time view that, after InitializeComponent, loads the shared Cdk_Resources dictionary and
 * casts it explicitly, so a file whose root is not a ResourceDictionary throws, then sets the
 * icon.
 */
using System.Windows;
using System.Windows.Media;
using System.Activities.Presentation;

namespace WellaNor.Cdk.Activities.Presentation
{
    public partial class SetMachinePropertyDesigner : ActivityDesigner
    {
        public SetMachinePropertyDesigner()
        {
            InitializeComponent();

            var dictionary = (ResourceDictionary)Application.LoadComponent(new System.Uri("WellaNor.Cdk.Activities;component/Presentation/Cdk_Resources.xaml", System.UriKind.Relative));
            Icon = dictionary["cdk"] as DrawingBrush;
        }
    }
}
