/*
 * Loads the XAML resource dictionary packed into this assembly on the first call, then hands back
 * the same cached instance on every later call.
 */
using System;
using System.Windows;

namespace WellaNor.Cdk.Activities
{
    /// <summary>
    /// Lazy loads the component dictionary so that the design-time is able to display this activity.
    /// </summary>
    internal static class ArgumentDictionaryResources
    {
        static ResourceDictionary resources;

        internal static ResourceDictionary GetResources()
        {
            if (resources == null)
            {
                // The component path is built from this assembly's own name, so it still resolves
                // if the assembly is renamed.
                Uri resourceLocater = new Uri(
                    typeof(ArgumentDictionaryResources).Assembly.GetName().Name + ";component/Scripting/ArgumentDictionaryResources.xaml",
                    UriKind.RelativeOrAbsolute);
                resources = (ResourceDictionary)Application.LoadComponent(resourceLocater);
            }
            return resources;
        }
    }
}
