// Stand-in for System.Activities (WF4), which Mono lacks: only what 012's workflow validation
// calls. Laid beside the tool at run time; the parts compile against the reference assemblies.
using System.IO;
using System.Xaml;

namespace System.Activities.XamlIntegration
{
    /// <summary>Loads workflow XAML: text that is not well-formed XAML throws.</summary>
    public static class ActivityXamlServices
    {
        public static Activity Load(TextReader textReader)
        {
            // Types are looked up in this assembly only: Mono's schema context over all loaded
            // assemblies throws once WindowsBase is loaded (both it and System.Xaml map System.Windows.Markup).
            using (var reader = new XamlXmlReader(textReader, new XamlSchemaContext(new[] { typeof(Activity).Assembly })))
            {
                while (reader.Read()) { }
            }
            return new Activity();
        }
    }
}

namespace System.Activities
{
    /// <summary>A loaded workflow (its tree is not modelled: the callers only need the load to pass or throw).</summary>
    public class Activity
    {
    }
}
