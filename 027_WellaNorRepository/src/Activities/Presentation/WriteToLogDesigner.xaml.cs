/*
 * Designer for the log-writing activities; after building its XAML layout it loads a shared
 * resource dictionary and takes its icon from it.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Activities.Presentation;

namespace WellaNor.Repository.Activities.Presentation
{
	// Interaction logic for WriteToLogDesigner.xaml
	public partial class WriteToLogDesigner : ActivityDesigner
	{	
		public WriteToLogDesigner()
		{
			InitializeComponent();
			//GET THE RESOURCE DICTIONARY
            Uri resourceLocater = new Uri("WellaNor.Repository;component/Activities/Presentation/Repo_Resources.xaml", UriKind.Relative);
            ResourceDictionary rd = (ResourceDictionary)Application.LoadComponent(resourceLocater);
            // The as-cast leaves Icon null instead of throwing if the "repo" entry is not a
            // DrawingBrush.
            Icon = rd["repo"] as DrawingBrush;		
		}
	}

}
