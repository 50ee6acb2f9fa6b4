/*
 * Declares fixed upper limits of four disks and four network interfaces.
 */
namespace WellaNor.Vrm.Agent.Xen
{
    public static class Constants
    {
        public const int MaxSupportedDisks = 4;
        public const int MaxSupportedInterfaces = 4;
    }
}
