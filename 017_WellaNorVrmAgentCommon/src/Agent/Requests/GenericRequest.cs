using System;
using System.Net.NetworkInformation;

namespace WellaNor.Vrm.Agent
{
    /// <summary>
    /// What a hypervisor provider needs to reach its servers (credentials and the like).
    /// </summary>
    public abstract class HypervisorData
    {
    }

    /// <summary>
    /// One operation against a hypervisor: the data it acts on and the data to reach the server.
    /// </summary>
    public abstract class GenericRequest<TRequestData, THypervisorData>
    {
        private readonly TRequestData _requestData;
        private readonly THypervisorData _genericData;

        protected GenericRequest(TRequestData requestData, THypervisorData hypervisorData)
        {
            _requestData = requestData;
            _genericData = hypervisorData;
        }

        public TRequestData RequestData
        {
            get { return _requestData; }
        }

        public THypervisorData GenericData
        {
            get { return _genericData; }
        }

        public abstract void Execute();
    }

    /// <summary>
    /// Checks that a hypervisor host answers on the network.
    /// </summary>
    public class HypervisorPingRequest<THypervisorData> : GenericRequest<string, THypervisorData>
        where THypervisorData : HypervisorData
    {
        private const int PingTimeoutMilliseconds = 5000;

        public HypervisorPingRequest(string hostname, THypervisorData hypervisorData)
            : base(hostname, hypervisorData)
        {
        }

        /// <summary>
        /// Throws when the host does not answer an echo request.
        /// </summary>
        public override void Execute()
        {
            using (var ping = new Ping())
            {
                var reply = ping.Send(RequestData, PingTimeoutMilliseconds);
                if (reply == null || reply.Status != IPStatus.Success)
                {
                    throw new InvalidOperationException(string.Format("Host {0} did not answer: {1}", RequestData,
                        reply == null ? IPStatus.Unknown : reply.Status));
                }
            }
        }
    }
}
