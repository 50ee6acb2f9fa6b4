/*
 * Reads every PBD on the server and records, for each PBD uuid, the uuid of the host it belongs
 * to. Results collect in the public mapping, which callers read after Execute. Query requests log
 * on through XenLogOnSlave.
 */
using System.Collections.Generic;
using XenAPI;

namespace WellaNor.Vrm.Agent.Xen
{
    internal class XenGetPhysicalBlockDevicesRequest : XenQueryRequest<XenGetPhysicalBlockDeviceRequestData>
    {
        public Dictionary<string, string> PhysicalBlockDeviceToHostIdentityMapping
        {
            get { return _physicalBlockDeviceToHostIdentityMapping; }
        }

        private readonly Dictionary<string, string> _physicalBlockDeviceToHostIdentityMapping = new Dictionary<string, string>();

        public XenGetPhysicalBlockDevicesRequest(XenGetPhysicalBlockDeviceRequestData requestData, XenHypervisorData hypervisorData)
            : base(requestData, hypervisorData)
        {
        }

        protected override void ExecuteImpl()
        {
            // Keyed by host opaque reference so each host record is fetched only once. For
            // example, ten PBDs on two hosts cost two host lookups.
            var physicalBlockDeviceRefToHostIdentityCache = new Dictionary<string, string>();
            var pbdRecords = PBD.get_all_records(Session);
            foreach (var pbdRecord in pbdRecords)
            {
                var hostRef = pbdRecord.Value.host.ServerOpaqueRef;
                if (!physicalBlockDeviceRefToHostIdentityCache.ContainsKey(hostRef))
                {
                    var hostRecord = XenAPI.Host.get_record(Session, pbdRecord.Value.host);
                    physicalBlockDeviceRefToHostIdentityCache[hostRef] = hostRecord.uuid;
                }
                // A PBD uuid that appears again overwrites its earlier entry instead of throwing.
                PhysicalBlockDeviceToHostIdentityMapping[pbdRecord.Value.uuid] = physicalBlockDeviceRefToHostIdentityCache[hostRef];
            }
        }
    }
}
