/*
 * Reads one host's description over WMI. The host identity is its hardware UUID, the CPU count
 * comes from the CIMV2 ComputerSystem, and memory totals come from the operating system object.
 * ExecuteImpl fills one Host and appends it to Hosts, so each execution adds exactly one entry.
 */
using System.Management;
using WellaNor.Vrm.Agent.HyperV.ROOT.CIMV2;
using WellaNor.Repository.Tracking;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVGetHostsRequest : HyperVQueryRequest<HyperVGetHostsRequestData>
    {
        public ManagementObjectCollection<Host> Hosts
        {
            get
            {
                return _hosts;
            }
        }
        
        private ManagementObjectCollection<Host> _hosts = new ManagementObjectCollection<Host>();
        
        public HyperVGetHostsRequest(HyperVGetHostsRequestData requestData, HyperVHypervisorData hypervisorData)
            : base(requestData, hypervisorData)
        {
        }
        
        private void SetHostMemory(Host host)
        {
            using (OperatingSystem0 operatingSystem = new OperatingSystem0(GetCommonInformationModelManagementScope(RequestData.ManagementEndpoint), (ObjectGetOptions)null))
            {
                // The values are in kilobytes, so multiplying by 1024 gives bytes. Example:
                // 8388608 KB total and 2097152 KB free give Memory 8589934592 and MemoryUsed
                // 6442450944.
                host.Memory = (long) operatingSystem.TotalVisibleMemorySize * 1024;
                long freeMemory = (long) operatingSystem.FreePhysicalMemory * 1024;
                host.MemoryUsed = host.Memory - freeMemory;
            }
        }

        private void SetHostCpu(Host host)
        {
            WellaNor.Vrm.Agent.HyperV.ROOT.CIMV2.ComputerSystem.ComputerSystemCollection ComputerSystemCollection = WellaNor.Vrm.Agent.HyperV.ROOT.CIMV2.ComputerSystem.GetInstances(GetCommonInformationModelManagementScope(RequestData.ManagementEndpoint), (EnumerationOptions)null);
            foreach (WellaNor.Vrm.Agent.HyperV.ROOT.CIMV2.ComputerSystem ComputerSystemObject in ComputerSystemCollection)
            {
                // If several instances come back, the last one's NumberOfProcessors is kept; each
                // instance is disposed after it is read.
                host.CPU = (int)ComputerSystemObject.NumberOfProcessors;
                ComputerSystemObject.Dispose();
            }
        }
        
        protected override void ExecuteImpl()
        {
            // The Host is named after the first endpoint, and its Identity is the UUID from
            // GetHostIdentity.
            Host host = new Host(RequestData.ManagementEndpoint.Endpoints[0], (string)null)
            {
                Identity = GetHostIdentity(RequestData.ManagementEndpoint)
            };
            SetHostCpu(host);
            SetHostMemory(host);
            _hosts.Add(host);
        }
    }
}
