/*
 * Holds the vCloud allocation kinds and shared string constants: public organization identifiers,
 * format templates, a capacity key, and the system organization name.
 */
namespace WellaNor.VCloudModel
{
    public enum AllocationType
    {
        AllocationPool,
        ReservationPool,
        AllocationVApp
    }

    public static class VCloudModelConstants
    {
        public const string PublicOrganizationName = "Public";
        public const string PublicOrganizationHref = "Public href";
        public const string PublicOrganizationId = "Public Id";

        /// <summary>
        /// Composite format with two placeholders, e.g. "vm" and "42" give "urn:vcloud:vm:42".
        /// </summary>
        public const string HrefTemplate = "urn:vcloud:{0}:{1}";

        public const string PublicHostName = "Public VCD Host - {0}";

        public const string VCloudCapacityString = "vcloud:capacity";

        public const string VCloudSystemOrganizationName = "System";
        /// <summary>
        /// Endpoint property read for the organization name; when it is empty, the System name is
        /// used instead.
        /// </summary>
        public const string VCloudOrgNameHiddenProperty = "__vcloud.director.organization.name";
    }
}
