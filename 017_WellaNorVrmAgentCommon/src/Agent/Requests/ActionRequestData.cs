/*
 * Immutable request payloads for machine actions. Each holds the target machine, set once through
 * the base constructor, plus any extra input the action needs, such as the template for a clone, a
 * timeout for a shutdown or an image identity for installing tools. Nothing is validated, so a
 * null machine or template is stored and returned as given.
 */
using System;

namespace WellaNor.Vrm.Agent
{
    /// <summary>
    /// Data of a request that acts on one machine.
    /// </summary>
    public abstract class ActionRequestData<TMachine>
    {
        /// <summary>
        /// The field is readonly and exposed only through a getter, so a request always keeps the
        /// machine it was built with.
        /// </summary>
        private readonly TMachine _machine;

        protected ActionRequestData(TMachine machine)
        {
            _machine = machine;
        }

        public TMachine Machine
        {
            get { return _machine; }
        }
    }

    /// <summary>
    /// Classes without extra members carry only the machine; the class itself tells which action is
    /// requested.
    /// </summary>
    public class HypervisorCreateRequestData<TMachine> : ActionRequestData<TMachine>
    {
        public HypervisorCreateRequestData(TMachine machine) : base(machine)
        {
        }
    }

    public class HypervisorCloneRequestData<TMachine> : ActionRequestData<TMachine>
    {
        /// <summary>
        /// This is the machine to copy from; the base Machine is the one to be created.
        /// </summary>
        private readonly TMachine _template;

        public HypervisorCloneRequestData(TMachine machine, TMachine template) : base(machine)
        {
            _template = template;
        }

        public TMachine Template
        {
            get { return _template; }
        }
    }

    public class HypervisorDeleteRequestData<TMachine> : ActionRequestData<TMachine>
    {
        public HypervisorDeleteRequestData(TMachine machine) : base(machine)
        {
        }
    }

    public class HypervisorPowerOnRequestData<TMachine> : ActionRequestData<TMachine>
    {
        public HypervisorPowerOnRequestData(TMachine machine) : base(machine)
        {
        }
    }

    public class HypervisorPowerOffRequestData<TMachine> : ActionRequestData<TMachine>
    {
        public HypervisorPowerOffRequestData(TMachine machine) : base(machine)
        {
        }
    }

    public class HypervisorRebootRequestData<TMachine> : ActionRequestData<TMachine>
    {
        public HypervisorRebootRequestData(TMachine machine) : base(machine)
        {
        }
    }

    public class HypervisorResetRequestData<TMachine> : ActionRequestData<TMachine>
    {
        public HypervisorResetRequestData(TMachine machine) : base(machine)
        {
        }
    }

    /// <summary>
    /// A clean shutdown, waited for at most Timeout.
    /// </summary>
    public class HypervisorShutdownRequestData<TMachine> : ActionRequestData<TMachine>
    {
        /// <summary>
        /// The timeout is kept as given; zero or negative spans are not checked here.
        /// </summary>
        private readonly TimeSpan _timeout;

        public HypervisorShutdownRequestData(TMachine machine, TimeSpan timeout) : base(machine)
        {
            _timeout = timeout;
        }

        public TimeSpan Timeout
        {
            get { return _timeout; }
        }
    }

    public class HypervisorSuspendRequestData<TMachine> : ActionRequestData<TMachine>
    {
        public HypervisorSuspendRequestData(TMachine machine) : base(machine)
        {
        }
    }

    public class HypervisorEjectCDRequestData<TMachine> : ActionRequestData<TMachine>
    {
        public HypervisorEjectCDRequestData(TMachine machine) : base(machine)
        {
        }
    }

    public class HypervisorUpdateDescriptionRequestData<TMachine> : ActionRequestData<TMachine>
    {
        public HypervisorUpdateDescriptionRequestData(TMachine machine) : base(machine)
        {
        }
    }

    public class HypervisorRegisterMachineData<TMachine> : ActionRequestData<TMachine>
    {
        public HypervisorRegisterMachineData(TMachine machine) : base(machine)
        {
        }
    }

    /// <summary>
    /// Mounts the guest tools image, given by its identity, in the machine's CD drive.
    /// </summary>
    public class HypervisorInstallToolsRequestData<TMachine> : ActionRequestData<TMachine>
    {
        /// <summary>
        /// Stored as passed; the request carries the image's identity rather than its name.
        /// </summary>
        private readonly string _isoImageIdentity;

        public HypervisorInstallToolsRequestData(TMachine machine, string isoImageIdentity) : base(machine)
        {
            _isoImageIdentity = isoImageIdentity;
        }

        public string IsoImageIdentity
        {
            get { return _isoImageIdentity; }
        }
    }
}
