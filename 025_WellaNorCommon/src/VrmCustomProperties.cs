/*
 * Names of two custom properties, kept as shared static strings.
 */
namespace WellaNor.Common
{
    public static class VrmCustomProperties
    {
        public static string Owner = "VRM Owner";
        public static string IsVrmManaged = "vrmManagedMachine";
    }
}
