/*
 * Design-time view for an activity: after its XAML content is built, the header icon is set to the
 * "cdk" DrawingBrush from the assembly's shared Cdk_Resources dictionary.
 */
using System.Windows;
using System.Windows.Media;
using System.Activities.Presentation;

namespace WellaNor.Cdk.Activities.Presentation
{
    public partial class GetMachinePropertyDesigner : ActivityDesigner
    {
        public GetMachinePropertyDesigner()
        {
            InitializeComponent();

            var dictionary = (ResourceDictionary)Application.LoadComponent(new System.Uri("WellaNor.Cdk.Activities;component/Presentation/Cdk_Resources.xaml", System.UriKind.Relative));
            Icon = dictionary["cdk"] as DrawingBrush;
        }
    }
}
