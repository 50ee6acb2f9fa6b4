/*
 * Three workflow activities read virtual-machine data from a management model: the owner's user
 * name, one named property, or all properties of a machine. Each execution gets a model context
 * from the factory, queries it by machine GUID and writes the result to an out argument; encrypted
 * property values are unscrambled on the way out. Failures go through Diagnostics, which formats a
 * Messages resource string into an InvalidOperationException.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Resources;

using WellaNor.Cdk.Activities.Presentation;
using WellaNor.ManagementModel;
using WellaNor.Repository;

namespace WellaNor.Cdk.Activities
{
    /// <summary>
    /// This activity retrieves the owner from the specified machine.
    /// </summary>
    [ToolboxBitmap(typeof(GetMachineOwner), @"Presentation.Cdk_Toolbox.bmp")]
    [Designer(typeof(GetMachineOwnerDesigner))]
    public sealed class GetMachineOwner : CodeActivity
    {
        /// <summary>
        /// Gets or sets the GUID for the machine to retrieve the owner from.
        /// </summary>
        [RequiredArgument]
        public InArgument<Guid> MachineId { get; set; }

        /// <summary>
        /// Gets the owner of the specified virtual machine.
        /// </summary>
        [RequiredArgument]
        public OutArgument<String> Owner { get; set; }

        /// <summary>
        /// Looks up the machine by MachineId and sets Owner to its owner's user name; a missing
        /// machine fails the activity, while a machine without an owner yields null.
        /// </summary>
        protected override void Execute(CodeActivityContext context)
        {
            Guid machineId = this.MachineId.Get(context);

            ManagementModelEntities modelContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
            // Expand names Owner as a related entity to load with the machine, which the vm.Owner
            // read below relies on; FirstOrDefault yields null when no machine has the ID.
            VirtualMachine vm =
                modelContext
                    .VirtualMachines
                    .Expand(v => v.Owner)
                    .Where(v => v.VirtualMachineID == machineId)
                    .FirstOrDefault();

            if (vm == null)
            {
                // The GUID is the format argument for the CannotFindMachine text, so the message
                // names the machine that was sought.
                throw Diagnostics.InvalidOperationException(Messages.CannotFindMachine, machineId);
            }

            string owner = null;
            // An unowned machine is not an error: Owner is still set, to null.
            if (vm.Owner != null)
            {
                owner = vm.Owner.UserName;
            }

            this.Owner.Set(context, owner);
        }
    }

    /// <summary>
    /// Reads one named property of a machine into PropertyValue, matching the name without regard
    /// to case.
    /// </summary>
    [ToolboxBitmap(typeof(GetMachineProperty), @"Presentation.Cdk_Toolbox.bmp")]
    [Designer(typeof(GetMachinePropertyDesigner))]
    public sealed class GetMachineProperty : CodeActivity
    {
        [RequiredArgument]
        public InArgument<Guid> MachineId { get; set; }

        [RequiredArgument]
        public InArgument<string> PropertyName { get; set; }

        /// <summary>
        /// Optional; when unbound it reads as false, so a missing property leaves PropertyValue
        /// unassigned instead of failing.
        /// </summary>
        public InArgument<bool> IsRequired { get; set; }

        [RequiredArgument]
        public OutArgument<string> PropertyValue { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            string propertyName = this.PropertyName.Get(context);
            Guid machineId = this.MachineId.Get(context);

            // Get the value of the property on the machine
            ManagementModelEntities modelContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
            // The name comparison ignores case, so a request for "cpucount" matches a stored
            // "CpuCount"; the machine is matched through the property's VirtualMachine, and if
            // several rows match only the first is used.
            VirtualMachineProperty property =
                modelContext
                    .VirtualMachineProperties
                    .Where(p => String.Compare(p.PropertyName, propertyName, true) == 0 &&
                        p.VirtualMachine.VirtualMachineID == machineId)
                    .FirstOrDefault();

            if (property != null)
            {
                // Rows flagged IsEncrypted go through ScramblerHelpersClient.Unscramble; others
                // are returned as stored.
                string value = property.IsEncrypted ? ScramblerHelpersClient.Unscramble(property.PropertyValue) : property.PropertyValue;
                this.PropertyValue.Set(context, value);
            }
            else if (this.IsRequired.Get(context))
                throw Diagnostics.InvalidOperationException(Messages.CannotFindMachineProperty, propertyName, machineId);
        }
    }

    /// <summary>
    /// Collects the properties of a machine into a new dictionary keyed by property name, skipping
    /// names that start with two underscores.
    /// </summary>
    [ToolboxBitmap(typeof(GetMachineProperties), @"Presentation.Cdk_Toolbox.bmp")]
    [Designer(typeof(GetMachinePropertiesDesigner))]
    public sealed class GetMachineProperties : CodeActivity
    {
        [RequiredArgument]
        public InArgument<Guid> MachineId { get; set; }

        [RequiredArgument]
        public OutArgument<Dictionary<string, string>> Properties { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            ManagementModelEntities modelContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
            Dictionary<string, string> result = new Dictionary<string, string>();

            // The StartsWith filter drops a name such as "__state" but keeps "_state" and "state";
            // the machine ID is read from the context inside the query expression.
            var virtualMachineProperties =
                modelContext
                    .VirtualMachineProperties
                    .Where(p => p.VirtualMachine.VirtualMachineID == this.MachineId.Get(context) &&
                        !p.PropertyName.StartsWith("__"));

            foreach (var property in virtualMachineProperties)
            {
                // Dictionary.Add throws on a repeated key with the default case-sensitive
                // comparer, so "Disk" and "disk" become separate entries, while two rows with the
                // same exact name fail the activity.
                result.Add(property.PropertyName,
                    property.IsEncrypted ? ScramblerHelpersClient.Unscramble(property.PropertyValue) : property.PropertyValue);
            }

            // A machine with no visible properties, or an ID matching no machine, yields an empty
            // dictionary rather than an error.
            this.Properties.Set(context, result);
        }
    }

    /// <summary>
    /// Builds exceptions whose text comes from resource format strings.
    /// </summary>
    public static class Diagnostics
    {
        /// <summary>
        /// Creates an InvalidOperationException
        /// </summary>
        /// <param name="message">The message to display to the user</param>
        /// <param name="args">suppporting message arguments</param>
        /// <returns>new InvalidOperationException</returns>
        public static InvalidOperationException InvalidOperationException(string message, params object[] args)
        {
            // Formatting uses the current UI culture, the same culture resource lookups use while
            // Messages.Culture is unset; more placeholders than args makes String.Format throw
            // FormatException.
            string resource = String.Format(CultureInfo.CurrentUICulture, message, args);

            return new InvalidOperationException(resource);
        }
    }

    /// <summary>
    /// Strongly typed accessor for the string table embedded under the base name
    /// WellaNor.Cdk.Activities.Messages; each property returns one entry by key.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Messages
    {
        static ResourceManager resourceMan;

        /// <summary>
        /// Null by default, in which case each lookup uses the thread's current UI culture.
        /// </summary>
        static CultureInfo resourceCulture;

        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            // This suppression message simply indicates that this type ( class )
            // Or strongly typed resource is only used  
            // Through data bindings.              
            "Microsoft.Performance",
            "CA1811:AvoidUncalledPrivateCode")]
        internal Messages()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // The ResourceManager is created on first use and reused afterwards.
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager temp = new ResourceManager("WellaNor.Cdk.Activities.Messages", typeof(Messages).Assembly);

                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                // Setting this changes the culture for every later lookup through the properties
                // below.
                resourceCulture = value;
            }
        }

        internal static string CannotFindFile
        {
            get
            {
                // GetString returns null when the key is missing; each property below follows this
                // pattern with its own key.
                return ResourceManager.GetString("CannotFindFile", resourceCulture);
            }
        }

        internal static string CannotFindMachine
        {
            get
            {
                return ResourceManager.GetString("CannotFindMachine", resourceCulture);
            }
        }

        internal static string CannotFindMachineOwner
        {
            get
            {
                return ResourceManager.GetString("CannotFindMachineOwner", resourceCulture);
            }
        }

        internal static string CannotFindMachineProperty
        {
            get
            {
                return ResourceManager.GetString("CannotFindMachineProperty", resourceCulture);
            }
        }

        internal static string ErrorPowerShellCommand
        {
            get
            {
                return ResourceManager.GetString("ErrorPowerShellCommand", resourceCulture);
            }
        }

        internal static string ErrorPowerShellScript
        {
            get
            {
                return ResourceManager.GetString("ErrorPowerShellScript", resourceCulture);
            }
        }

        internal static string ErrorSshScript
        {
            get
            {
                return ResourceManager.GetString("ErrorSshScript", resourceCulture);
            }
        }

        internal static string LogMachineEventMessage
        {
            get
            {
                return ResourceManager.GetString("LogMachineEventMessage", resourceCulture);
            }
        }

        internal static string PowerShellNotInstalled
        {
            get
            {
                return ResourceManager.GetString("PowerShellNotInstalled", resourceCulture);
            }
        }

        internal static string ProcessError
        {
            get
            {
                return ResourceManager.GetString("ProcessError", resourceCulture);
            }
        }

        internal static string ProcessExitedWithExitCode
        {
            get
            {
                return ResourceManager.GetString("ProcessExitedWithExitCode", resourceCulture);
            }
        }

        internal static string ProcessOutput
        {
            get
            {
                return ResourceManager.GetString("ProcessOutput", resourceCulture);
            }
        }

        internal static string SendEmail_FromRequired
        {
            get
            {
                return ResourceManager.GetString("SendEmail_FromRequired", resourceCulture);
            }
        }

        internal static string SendEmail_HostRequired
        {
            get
            {
                return ResourceManager.GetString("SendEmail_HostRequired", resourceCulture);
            }
        }
    }
}
