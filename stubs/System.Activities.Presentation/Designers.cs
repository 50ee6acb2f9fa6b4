// Stand-in for System.Activities.Presentation (WF4 designer), which Mono lacks: the base classes of an activity
// assembly's designers and property editors, so that 003's Assembly-Install can list those types. No designer
// is shown here (WPF does not run under Mono).
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Activities.Presentation
{
    /// <summary>The designer of an activity on the workflow canvas.</summary>
    public class ActivityDesigner
    {
    }
}

namespace System.Activities.Presentation.PropertyEditing
{
    /// <summary>A property editor that opens a dialog.</summary>
    public class DialogPropertyValueEditor
    {
    }
}
