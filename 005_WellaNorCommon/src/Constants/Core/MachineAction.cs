namespace WellaNor.Common.Constants.Core
{
    /// <summary>
    /// Class that defines a machine action's name and whether it should create a request or not.
    /// </summary>
    public class MachineAction
    {
        /// <summary>
        /// When true, the action gets a tracked request; it is set once at construction and never
        /// changes.
        /// </summary>
        private bool allowRequestCompletion;
        private string name;

        /// <summary>
        /// Instantiates a new instance of the MachineAction class.
        /// </summary>
        /// <param name="name">Name of the machine action.</param>
        /// <param name="check">Whether a request should be created for the machine action.</param>
        public MachineAction(string name, bool check)
        {
            // The name is the display label, which can differ from the lookup key, for example
            // "PowerOff" maps to "Turn Off".
            this.name = name;
            allowRequestCompletion = check;
        }

        /// <summary>
        /// Returns whether we should create a request for the machine action.
        /// </summary>
        public bool AllowRequestCompletion
        {
            get { return allowRequestCompletion; }
        }

        /// <summary>
        /// Returns the name of the machine action.
        /// </summary>
        public string Name
        {
            get { return name; }
        }
    }
}
