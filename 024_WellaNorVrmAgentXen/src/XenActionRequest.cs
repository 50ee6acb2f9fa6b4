/*
 * Base for requests that act on one existing virtual machine. The constructor logs on to the
 * machine's management endpoint, and the machine's identity, its uuid, is then turned into a Xen
 * reference or record when needed. The overloads without arguments cache their result for the life
 * of the request. The overloads that take an identity query the server on every call.
 */
using System;
using XenAPI;

namespace WellaNor.Vrm.Agent.Xen
{
    public abstract class XenActionRequest<TRequestData> : XenRequest<TRequestData>
        where TRequestData : ActionRequestData<XenVirtualMachine>
    {
        private VM _cachedVMInstance;
        private XenRef<VM> _cachedVMXenRef;

        /// <summary>
        /// Used by both cached lookups. A missing identity fails with ArgumentException before any
        /// server call.
        /// </summary>
        protected string GetVirtualMachineIdentity()
        {
            var requestData = RequestData;
            if (string.IsNullOrEmpty(requestData.Machine.Identity))
            {
                throw new ArgumentException("TODO: look for this value!");
            }

            return RequestData.Machine.Identity;
        }

        protected VM GetRecordByIdentity()
        {
            if (_cachedVMInstance == null)
            {
                // The cache is filled once per request, so later server-side changes to the
                // machine are not seen through this method.
                _cachedVMInstance = GetRecordByIdentity(GetVirtualMachineIdentity());
            }
            return _cachedVMInstance;
        }

        protected VM GetRecordByIdentity(string identity)
        {
            var virtualMachineRef = GetReferenceByIdentity(identity);
            // This takes two server calls: one to turn the uuid into a reference, and one to fetch
            // the full record for that reference.
            return VM.get_record(Session, virtualMachineRef);
        }

        protected XenRef<VM> GetReferenceByIdentity()
        {
            if (_cachedVMXenRef == null)
            {
                _cachedVMXenRef = GetReferenceByIdentity(GetVirtualMachineIdentity());
            }
            return _cachedVMXenRef;
        }

        #region Constructor(s)

        protected XenActionRequest(TRequestData requestData, XenHypervisorData hypervisorData)
            : base(requestData, hypervisorData)
        {
			{
				// LogOn runs this delegate at once. It can read the credentials and endpoint
				// because the base constructor has already stored the request and hypervisor data.
				Func<Session> func = delegate
				{
					var request = new XenLogOn(GenericData.Username, GenericData.Password, RequestData.Machine.ManagementEndpoint);
					return request.LogOn();
				};
				LogOn(func);
			}
        }

        #endregion
    }
}
