/*
 * Reads the first pool record visible to the session and copies its name, description and UUID
 * into a Cluster, plus the address of the pool's master host. IsMasterAvailable stays false until
 * ExecuteImpl has found a pool whose master has an address.
 */
using XenAPI;

namespace WellaNor.Vrm.Agent.Xen
{
    public class XenGetPoolRequest : XenQueryRequest<XenGetPoolRequestData>
    {
        public Cluster Pool
        {
            get { return _pool; }
        }

        public bool IsMasterAvailable
        {
            get { return !string.IsNullOrEmpty(this.Pool.MasterEndpoint); }
        }

        private readonly Cluster _pool = new Cluster();

        public XenGetPoolRequest(XenGetPoolRequestData requestData, XenHypervisorData hypervisorData)
            : base(requestData, hypervisorData)
        {
        }

        protected override void ExecuteImpl()
        {
            try
            {
                foreach (var record in XenAPI.Pool.get_all_records(Session))
                {
                    Pool.Name = record.Value.name_label;
                    Pool.Description = record.Value.name_description;
                    Pool.Identity = record.Value.uuid;
                    // The pool record holds only a reference to the master, so a second call
                    // fetches the host record for its address.
                    var hostRecord = XenAPI.Host.get_record(Session, record.Value.master);
                    Pool.MasterEndpoint = hostRecord.address;
                    // Any further pool records are ignored.
                    break;
                }
            }
            catch (Failure)
            {
                throw;
            }
            
        }
    }
}
