// Stand-in for System.Activities (WF4), which Mono lacks: the base classes that an activity assembly's
// types derive from, so that 003's Assembly-Install can list those types (Assembly.GetTypes) as it stores
// them. No activity runs here: the tool only reads the types' names and namespaces.
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Activities
{
    /// <summary>An activity whose work is written in code.</summary>
    public abstract class CodeActivity : Activity
    {
    }

    /// <summary>A code activity with a result.</summary>
    public abstract class CodeActivity<TResult> : Activity
    {
    }

    /// <summary>A code activity that runs asynchronously.</summary>
    public abstract class AsyncCodeActivity : Activity
    {
    }
}
