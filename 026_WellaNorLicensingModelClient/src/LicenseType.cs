using System.Diagnostics.CodeAnalysis;

namespace WellaNor.Licensing.Model.Client
{
    /// <summary>
    /// Represents license types string values to be used when reporting license information.
    /// </summary>
    public enum LicenseType
    {
        /// <summary>
        /// Indicates unknown (licensing is not initialized yet) license.
        /// </summary>
        [StringValue("Unknown")]
        UnknownLicense,

        /// <summary>
        /// Indicates a perpetual license.
        /// </summary>
        [StringValue("Perpetual")]
        PerpetualLicense,

        /// <summary>
        /// Indicates an evaluation license.
        /// </summary>
        [StringValue("Evaluation")]
        EvaluationLicense,

        /// <summary>
        /// Indicates a \"Not For Resale\" license.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly")]
        [StringValue("NFR")]
        NfrLicense
    }
}
