/*
 * Builds a design surface from XAML and sets its header icon; a missing resource file makes
 * LoadComponent throw, but a non-brush "cdk" entry leaves Icon null.
 */
using System.Windows;
using System.Windows.Media;
using System.Activities.Presentation;

namespace WellaNor.Cdk.Activities.Presentation
{
    public partial class LogMessageDesigner : ActivityDesigner
    {
        public LogMessageDesigner()
        {
            InitializeComponent();

            var dictionary = (ResourceDictionary)Application.LoadComponent(new System.Uri("WellaNor.Cdk.Activities;component/Presentation/Cdk_Resources.xaml", System.UriKind.Relative));
            Icon = dictionary["cdk"] as DrawingBrush;
        }
    }
}
