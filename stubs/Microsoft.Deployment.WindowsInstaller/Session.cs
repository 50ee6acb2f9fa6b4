// Stand-in for the WiX DTF Session (Microsoft.Deployment.WindowsInstaller), which wraps a running
// Windows Installer session through msi.dll; neither exists here. This one keeps the session's
// properties in memory (an unset property reads as "", as in Windows Installer), writes log lines
// to standard output, and holds an in-memory installer Database. DoAction hands the
// CustomActionData to the named action the way the installer does, through the property of that
// name, and records it as scheduled; the deferred action runs later in its own session whose "CustomActionData"
// property holds it (stubs/CustomActionHost does that part).
namespace Microsoft.Deployment.WindowsInstaller
{
    using System;
    using System.Collections.Generic;

    public class Session
    {
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>();
        private readonly List<string> scheduledActions = new List<string>();

        public Session()
        {
            this.Database = new Database();
        }

        public string this[string property]
        {
            get
            {
                string value;
                return this.properties.TryGetValue(property, out value) ? value : string.Empty;
            }

            set
            {
                this.properties[property] = value ?? string.Empty;
            }
        }

        /// <summary>
        /// The data a deferred action was given, read from its "CustomActionData" property.
        /// </summary>
        public CustomActionData CustomActionData
        {
            get { return new CustomActionData(this["CustomActionData"]); }
        }

        public Database Database { get; private set; }

        /// <summary>The names of the properties set so far.</summary>
        public IEnumerable<string> PropertyNames
        {
            get { return this.properties.Keys; }
        }

        /// <summary>The actions DoAction scheduled, in order, for the installer to run later.</summary>
        public IList<string> ScheduledActions
        {
            get { return this.scheduledActions; }
        }

        public void Log(string msg)
        {
            Console.WriteLine(msg);
        }

        public void Log(string format, params object[] args)
        {
            this.Log(string.Format(format, args));
        }

        /// <summary>
        /// Sets the action's property to the data, which is how a deferred action receives it.
        /// </summary>
        public void DoAction(string action, CustomActionData actionData)
        {
            this[action] = actionData.ToString();
            this.scheduledActions.Add(action);
        }
    }
}
