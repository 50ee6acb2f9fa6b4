namespace EvteTo.Cafe
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Net.Http;
    using System.Threading.Tasks;

    using EvteTo.Cafe.ConsoleProxyTypes;
    /// <summary>
    /// Console Proxy Client.
    /// </summary>
    [EndpointTypeId("com.evteto.csp.component.console.proxy.service.api")]
    public class ConsoleProxyClient : CafeServiceClientBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConsoleProxyClient"/> class.
        /// </summary>
        /// <param name="factory">An instance of <see cref="ICafeServiceClientFactory"/>.</param>
        /// <param name="endpoint">Endpoint Configuration.</param>
        /// <param name="user">User Context.</param>
        public ConsoleProxyClient(ICafeServiceClientFactory factory, ComponentRegistryTypes.Endpoint endpoint, SecurityContext user)
            : base(factory, endpoint, user)
        {
        }

        /// <summary>
        /// Retrieve the console connection ticket for the given vm.
        /// </summary>
        /// <param name="ticket">Ticket.</param>
        /// <param name="host">Vim Host.</param>
        /// <param name="vmId">Virtual Machine Id.</param>
        /// <param name="vmName">Virtual Machine Name.</param>
        /// <param name="userName">Virtual Machine User Name.</param>
        /// <param name="thumbprintValue">Host Thumb Print.</param>
        /// <returns>Console ticket info.</returns>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly")]
        public async Task<TicketInfo> PostForTicket(string ticket, string host, string vmId, string vmName, string userName, string thumbprintValue)
        {
            // Create Uri "ticket"
            Uri uri = new Uri(string.Format(CultureInfo.InvariantCulture, "ticket"), UriKind.Relative);

            // Create intance of TicketRequestInfo
            var ticketRequestInfo = new TicketRequestInfo()
            {
                                         Ticket = ticket,
                                         Host = host,
                                         VirtualMachineId = vmId,
                                         VirtualMachineName = vmName,
                                         UserName = userName,
                                         ThumbprintValue = thumbprintValue
                                     };

            // Get Response of TicketInfo by Post with an input of intance TicketRequestInfo
            TicketInfo ticketInfo = await this.PostResource<TicketRequestInfo, TicketInfo>(uri, ticketRequestInfo);
            // The ticket comes back as the deserialized TicketInfo body; its "ticket" field is
            // marked Required.Always, so a response lacking it fails deserialization instead of
            // returning a null ticket. Every request field is likewise Required.Always, so a null
            // argument here makes serialization throw before any request is sent.
            return ticketInfo;
        }
    }
}
