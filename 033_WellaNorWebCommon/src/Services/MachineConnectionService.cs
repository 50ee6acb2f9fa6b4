/*
 * Builds the text of an RDP file, the text of an ICA file and a broker URL for one virtual
 * machine. All three start from the machine's VMDNSName. Both files add the caller's identity name
 * as the user name when there is one, and the URL prefers the broker server property over the DNS
 * name as its host.
 */
using System;
using System.Globalization;
using System.Security.Principal;
using System.Text;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// Connection files and addresses for a machine, built from its DNS name and its
    /// "VirtualMachine.VDI.*" properties.
    /// </summary>
    public class MachineConnectionService : IMachineConnectionService
    {
        public string GetRdpConnection(VirtualMachine machine, IPrincipal user)
        {
            if (machine == null)
            {
                throw new ArgumentNullException("machine");
            }

            var rdp = new StringBuilder();
            // Each setting is one "name:type:value" line ended by Environment.NewLine; a null
            // VMDNSName leaves the address empty, as in "full address:s:".
            rdp.AppendLine("full address:s:" + machine.VMDNSName);
            if (user != null && user.Identity != null && !string.IsNullOrEmpty(user.Identity.Name))
            {
                rdp.AppendLine("username:s:" + user.Identity.Name);
            }

            // Credentials are always asked for, so the user name above is only a default; no
            // password is ever written.
            rdp.AppendLine("prompt for credentials:i:1");
            return rdp.ToString();
        }

        public string GetIcaConnection(VirtualMachine machine, IPrincipal user)
        {
            if (machine == null)
            {
                throw new ArgumentNullException("machine");
            }

            var name = machine.VMDNSName;
            var ica = new StringBuilder();
            ica.AppendLine("[WFClient]");
            ica.AppendLine("Version=2");
            ica.AppendLine("[ApplicationServers]");
            // The server is listed under [ApplicationServers] and then gets a section of its own
            // whose header repeats the same name.
            ica.AppendLine(name + "=");
            ica.AppendLine("[" + name + "]");
            ica.AppendLine("Address=" + name);
            ica.AppendLine("TransportDriver=TCP/IP");
            if (user != null && user.Identity != null && !string.IsNullOrEmpty(user.Identity.Name))
            {
                ica.AppendLine("Username=" + user.Identity.Name);
            }

            return ica.ToString();
        }

        /// <summary>
        /// The address of the machine's desktop broker ("VirtualMachine.VDI.Server.Name"), with the machine's name.
        /// </summary>
        public string GetVdiConnection(VirtualMachine machine)
        {
            if (machine == null)
            {
                throw new ArgumentNullException("machine");
            }

            var server = WellaNor.ManagementModel.PropertyHelper.GetProperty(machine.VirtualMachineProperties, "VirtualMachine.VDI.Server.Name");
            return string.Format(CultureInfo.InvariantCulture, "https://{0}/?machine={1}", string.IsNullOrEmpty(server) ? machine.VMDNSName : server, Uri.EscapeDataString(machine.VMDNSName ?? string.Empty));
        }
    }
}
