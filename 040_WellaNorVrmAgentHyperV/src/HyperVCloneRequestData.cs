/*
 * Create-request data plus the template machine whose disks a clone copies. The template is fixed
 * at construction and read only through the Template property by HyperVCloneRequest.
 */
using System.Net.NetworkInformation;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVCloneRequestData : HyperVCreateRequestData
    {
        private readonly HyperVVirtualMachine _template;

        public HyperVVirtualMachine Template
        {
            get
            {
                return _template;
            }
        }

        public HyperVCloneRequestData(HyperVVirtualMachine machine, HyperVVirtualMachine template, HyperVNetworkIdentityCache networkIdentityCache, HyperVStoragePoolIdentityCache storagePoolIdentityCache)
            : base(machine, networkIdentityCache, storagePoolIdentityCache)
        {
            _template = template;
        }
    }
}
