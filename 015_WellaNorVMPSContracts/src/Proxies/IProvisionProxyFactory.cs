/*
 * Lets callers obtain a ProvisionProxy through an interface instead of constructing one directly.
 */
namespace WellaNor.VMPS.Contracts.Proxies {
    public interface IProvisionProxyFactory {
        ProvisionProxy CreateProvisionProxy();
    }
}
