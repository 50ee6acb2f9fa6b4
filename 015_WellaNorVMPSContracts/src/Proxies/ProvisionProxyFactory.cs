/*
 * Returns a fresh proxy on every call, using the default configured endpoint; callers own closing
 * it.
 */
namespace WellaNor.VMPS.Contracts.Proxies {
    public class ProvisionProxyFactory : IProvisionProxyFactory {
        public ProvisionProxy CreateProvisionProxy() {
            return new ProvisionProxy();
        }
    }
}
