using System;
using System.Activities;
using System.Activities.Validation;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Management.Automation.Runspaces;
using WellaNor.Repository.Activities.PowerShell;
using WellaNor.Repository.Activities.Presentation;
using Microsoft.Win32;

namespace WellaNor.Repository.Activities
{
    /// <summary>
    /// Creates a PowerShell Runspace
    /// </summary>
    [Designer(typeof(CreatePowerShellRunspaceDesigner))]
    [ToolboxBitmap(typeof(CreatePowerShellRunspace), "Presentation.Repo_Toolbox.bmp")]
    [CdkVisible(false)]
    public sealed class CreatePowerShellRunspace : CodeActivity
    {
        /// <summary>
        /// An array of PowerShell Modules to Load and Import.
        /// </summary>
        public InArgument<IEnumerable<String>> PSModules { get; set; }

        /// <summary>
        /// Runspace Object
        /// </summary>
        [CLSCompliant(false)]
        [RequiredArgument]
        public OutArgument<Runspace> Runspace { get; set; }

        private static bool? isPowerShellInstalled;
        private static object lockObject = new object();

        private static bool IsPowerShellInstalled
        {
            get
            {
                // Double-checked locking means the registry is read at most once per process, and
                // later calls skip the lock.
                if (!isPowerShellInstalled.HasValue)
                {
                    // Make sure we only read the registry once.
                    lock (lockObject)
                    {
                        if (!isPowerShellInstalled.HasValue)
                        {
                            bool value = false;
                            // A missing key counts as not installed rather than as an error.
                            using (var register = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\PowerShell\1"))
                            {
                                if (register != null)
                                {
                                    object value2 = register.GetValue("Install");
                                    // Only the integer value 1 counts as installed; any other type
                                    // or value reads as false.
                                    value = (value2 is int) && ((int)value2) == 1;
                                }
                            }

                            isPowerShellInstalled = value;
                        }
                    }
                }

                return isPowerShellInstalled.Value;
            }
        }
        /// <summary>
        /// When overridden runs the activity's execution logic.
        /// </summary>
        /// <param name="context">The context of the activity. This object is used to get the environment information that the activity is executing under.</param>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        protected override void Execute(CodeActivityContext context)
        {
            // Fails fast with a clear message before any PowerShell type is used.
            if (!IsPowerShellInstalled)
            {
                throw new InvalidOperationException(AssemblyStrings.PowerShellNotInstalled);
            }
            var state = InitialSessionState.CreateDefault();
            // An unset module list means only the default session state is used, with no modules
            // imported.
            if (PSModules.Get(context) != null)
            {
                state.ImportPSModule(PSModules.Get(context).ToArray());
            }
            // The runspace is created here but not opened, and ownership passes to the workflow;
            // DisposePowerShellRunspace must release it.
            Runspace.Set(context, RunspaceFactory.CreateRunspace(state));
        }
    }

    /// <summary>
    /// Disposes a PowerShell Runspace
    /// </summary>
    [Designer(typeof(DisposePowerShellRunspaceDesigner))]
    [ToolboxBitmap(typeof(DisposePowerShellRunspace), "Presentation.Repo_Toolbox.bmp")]
    [CdkVisible(false)]
    public sealed class DisposePowerShellRunspace : CodeActivity
    {
        /// <summary>
        /// Runspace Object
        /// </summary>
        [CLSCompliant(false)]
        [RequiredArgument]
        public InArgument<Runspace> Runspace { get; set; }

        /// <summary>
        /// When overridden runs the activity's execution logic.
        /// </summary>
        /// <param name="context">The context of the activity. This object is used to get the environment information that the activity is executing under.</param>
        protected override void Execute(CodeActivityContext context)
        {
            // Disposing is the only action; the using block is empty by design, and a null
            // runspace is skipped without error.
            using (Runspace.Get(context))
            {
            }
        }
    }
}
