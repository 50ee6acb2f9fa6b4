using System.Diagnostics.CodeAnalysis;
using System.Security.Principal;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// Provides functionality to connect to a machine.
    /// </summary>
    public interface IMachineConnectionService
    {
        /// <summary>
        /// Gets a string that represents a remote desktop connection to a virtual machine.
        /// </summary>
        /// <param name="machine">Virtual machine to connect to.</param>
        /// <param name="user">User to connect as.</param>
        /// <returns>String representation of a remote desktop connection.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Rdp", Justification = "Rdp is an abbrevation for Remote Desktop Protocol and is okay to use in the identifier.")]
        string GetRdpConnection(VirtualMachine machine, IPrincipal user);
        /// <summary>
        /// Gets a string that represents a Citrix ICA connection to a virtual machine.
        /// </summary>
        /// <param name="machine">Virtual machine to connect to.</param>
        /// <param name="user">User to connect as.</param>
        /// <returns>String representation of a Citrix ICA connection.</returns>
        string GetIcaConnection(VirtualMachine machine, IPrincipal user);
        /// <summary>
        /// Gets a string that represents a EvteTo VDI connection to a virtual machine.
        /// </summary>
        /// <param name="machine">Virtual machine to connect to.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Vdi", Justification = "Vdi is an abbrevation for EvteTo Virtual Desktop Infastructure and is okay to use in the identifier.")]
        string GetVdiConnection(VirtualMachine machine);
    }
}
