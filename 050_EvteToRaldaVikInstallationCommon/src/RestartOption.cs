/*
 * Declares one choice among starting, stopping and restarting, kept as a single enum value.
 */
using Microsoft.Practices.EnterpriseLibrary.Logging;
using System.Data.SqlClient;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.ServiceProcess;
using EvteTo.Cafe;
using EvteTo.RaldaVik.Utilities;
using Win32Exception = System.ComponentModel.Win32Exception ;

namespace EvteTo.RaldaVik.Installation.Common
{
    public enum RestartOption
    {
        /// <summary>
        /// As the first member, Start has the value zero, so an unset field of this type reads as
        /// Start.
        /// </summary>
        Start,
        Stop,
        Restart,
    }
}
