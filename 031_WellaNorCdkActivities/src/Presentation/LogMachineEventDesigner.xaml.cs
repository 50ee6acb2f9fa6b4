/*
 * Design-time view for an activity that does nothing beyond building its XAML content and then
 * taking the "cdk" DrawingBrush from the shared Cdk_Resources dictionary as its icon.
 */
using System.Windows;
using System.Windows.Media;
using System.Activities.Presentation;

namespace WellaNor.Cdk.Activities.Presentation
{
    public partial class LogMachineEventDesigner : ActivityDesigner
    {
        public LogMachineEventDesigner()
        {
            InitializeComponent();

            var dictionary = (ResourceDictionary)Application.LoadComponent(new System.Uri("WellaNor.Cdk.Activities;component/Presentation/Cdk_Resources.xaml", System.UriKind.Relative));
            Icon = dictionary["cdk"] as DrawingBrush;
        }
    }
}
