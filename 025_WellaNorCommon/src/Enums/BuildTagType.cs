/*
 * Defines an int-backed enum of build tag kinds, numbered 0 to 8 in declaration order.
 */
namespace WellaNor.Common.Enums
{
    public enum BuildTagType
    {
        All,
        Clone,
        Create,
        Reclaim,
        PhysicalIso,
        PhysicalPxe,
        Cloud,
        AppService,
        vApp
    }
}
