/*
 * An activity designer that loads its XAML, then sets its icon from the "repo" drawing brush in a
 * shared resource dictionary.
 */
using System;
using System.Activities.Presentation;
using System.Windows;
using System.Windows.Media;

namespace WellaNor.Repository.Activities.Presentation
{
    /// <summary>
    /// Interaction logic for CreatePowerShellRunspaceDesigner.xaml
    /// </summary>
    public partial class CreatePowerShellRunspaceDesigner : ActivityDesigner
    {
        public CreatePowerShellRunspaceDesigner()
        {
            InitializeComponent();
            
            Uri uri = new Uri("WellaNor.Repository;component/Activities/Presentation/Repo_Resources.xaml", UriKind.Relative);
            ResourceDictionary dict = (ResourceDictionary)Application.LoadComponent(uri);

            // If the entry is missing or not a DrawingBrush, the as cast leaves Icon null.
            Icon = dict["repo"] as DrawingBrush;
        }
    }
}
