/*
 * Shared base for all Xen requests. It keeps the session that the subclass constructor opens
 * through LogOn, and ExecuteImpl uses that session for every server call. It also provides helpers
 * that fill in a machine's parent identity (cached per request), external reference id and network
 * endpoint from server data.
 */
using System;
using XenAPI;

namespace WellaNor.Vrm.Agent.Xen
{
    public abstract class XenRequest<TRequestData> : GenericRequest<TRequestData, XenHypervisorData>
    {
        /// <summary>
        /// Key for device 0's address in the guest metrics network map.
        /// </summary>
        public const string PRIMARY_ENDPOINT_KEY = "0/ip";

        private Session _session;
        
        /// <summary>
        /// Cached pool or host uuid. Null or empty means it has not been found yet.
        /// </summary>
        private string _hostIdentity;

        protected Session Session
        {
            get { return _session; }
        }

        #region Constructor(s)

        protected XenRequest(TRequestData requestData, XenHypervisorData hypervisorData)
            : base(requestData, hypervisorData)
        {
        }

        #endregion

        #region Private Interface

        private Uri GetXenUri(string hostname)
        {
            var xenUriString = string.Format(Resource.XenUriTemplate, hostname);
            return new Uri(xenUriString);
        }

        /// <summary>
        /// Stores whatever session the delegate returns. If the delegate throws, the session stays
        /// null and the exception leaves the constructor.
        /// </summary>
        protected virtual void LogOn(Func<Session> func)
        {
            _session = func.Invoke();
        }

        protected XenRef<VM> GetReferenceByIdentity(string identity)
        {
            return VM.get_by_uuid(Session, identity);
        }

        /// <summary>
        /// Uses the uuid of the first pool record returned and falls back to the first host when
        /// there is no pool. The result is cached, so later calls make no server query. With
        /// neither, the value stays unset and the next call queries again.
        /// </summary>
        private string GetDefaultMachineParentIdentity(XenVirtualMachine machine)
        {
            if (!String.IsNullOrEmpty(_hostIdentity))
            {
                return _hostIdentity;
            }
            var pools = Pool.get_all_records(Session);
            if (pools.Count > 0)
            {
                foreach (var pool in pools)
                {
                    _hostIdentity = pool.Value.uuid;
                    return _hostIdentity;
                }
            }
            var hosts = XenAPI.Host.get_all_records(Session);
            foreach (var host in hosts)
            {
                _hostIdentity = host.Value.uuid;
                break;
            }
            return _hostIdentity;
        }

        protected virtual void SetMachineParentIdentity(XenVirtualMachine machine, VM vm)
        {
            // Every machine handled by this request gets the same pool or host uuid.
            machine.ParentIdentity = GetDefaultMachineParentIdentity(machine);
        }

        protected void SetMachineExternalReferenceId(XenVirtualMachine machine, VM vm)
        {
            machine.ExternalReferenceId = vm.uuid;
        }

        /// <summary>
        /// Starts with the machine's name label. If the guest metrics report an address under
        /// PRIMARY_ENDPOINT_KEY, that address replaces it. Any XenAPI Failure keeps the name label.
        /// </summary>
        protected void SetEndpoint(XenVirtualMachine machine, VM vm)
        {
            machine.Endpoint = vm.name_label;
            try
            {
                var vmGuestMetrics = VM_guest_metrics.get_networks(Session, vm.guest_metrics);
                if (vmGuestMetrics.ContainsKey(PRIMARY_ENDPOINT_KEY))
                {
                    machine.Endpoint = vmGuestMetrics[PRIMARY_ENDPOINT_KEY];
                }
            }
            catch (Failure)
            {
                // ignore
            }
        }

        #endregion

        #region Public Interface

        /// <summary>
        /// Rethrows the same exception, so errors from ExecuteImpl reach the caller with their
        /// stack trace.
        /// </summary>
        public override void Execute()
        {
            try
            {
                ExecuteImpl();
            }
            catch (Exception)
            {
                throw;
            }
        }

        protected abstract void ExecuteImpl();
        #endregion

    }
}
