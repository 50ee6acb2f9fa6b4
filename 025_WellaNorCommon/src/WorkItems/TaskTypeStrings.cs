using System;

namespace WellaNor.Common.WorkItems
{
    /// <summary>
    /// String constants for all of the task types that are listed in the database.
    /// </summary>
    /// <remarks>This is a complete list.</remarks>
    // ReSharper disable InconsistentNaming
    public class TaskTypeStrings
    {
        /// <summary>Customizes a VM by running a custom spec.</summary>
        public const string CustomizeVM = "customizevm";

        /// <summary>Moves a VM from one datastore to another.</summary>
        public const string MoveVM = "movevm";

        /// <summary>Registers a VM inside vCenter.</summary>
        public const string RegisterVmx = "registervmx";

        /// <summary>Sets the custom attributes inside vCenter.</summary>
        public const string SetCustomAttributes = "setcustomattributes";

        /// <summary>Mounts a CD by running the agent on the virtual machine workflow.</summary>
        public const string MountCD = "mountcd";

        /// <summary>Renames a VM inside the vCenter database and on the hardware itself.</summary>
        public const string RenameVM = "renamevm";

        /// <summary>Runs in-guest code for customizing the OS.</summary>
        public const string CustomizeGuestOS = "customizeguestos";

        /// <summary>Customizes a Guest's OS by running in guest code.</summary>
        public const string CustomizeOS = "customizeos";

        /// <summary>Installs software to the VM in question.</summary>
        public const string InstallSoftware = "installsoftware";

        /// <summary>Marks the VM as finished.</summary>
        public const string Complete = "complete";

        /// <summary>Runs finalize scripts that request specific time periods.</summary>
        public const string Finalize = "finalize";
    }
}
