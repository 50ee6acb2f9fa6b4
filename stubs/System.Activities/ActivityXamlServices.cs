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
            using (var reader = new XamlXmlReader(textReader))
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
