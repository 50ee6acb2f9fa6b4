namespace WellaNor.Web.Common.Services
{
    using System.Diagnostics.CodeAnalysis;
    using WellaNor.Common.Enums;
    using WellaNor.Licensing.Model.Client;

    /// <summary>
    /// A class to validate that the machine types present are licensed
    /// </summary>
    public class LicenseService : ILicenseService
    {
        #region ILicenseService Members

        /// <summary>
        /// Performs validation of a provided machine type via the WellaNor.Licensing.Model.Client.LicenseFeatures feature set.
        /// Throws a WellaNor.Web.Common.Services.ServiceValidationException with a generic MachineType not licensed message 
        /// if the machine type is specified but not licensed in the current license document. Does nothing otherwise.
        /// </summary>
        /// <param name="machineType">The machine type that is subject to validation</param>
        public void ValidateLicenseForType(MachineType machineType)
        {
            // Virtual and other machine types match neither branch and pass without any licence
            // check.
            if (machineType == MachineType.Physical)
            {
                try
                {
                    // This call throws InvalidLicenseException when the current licence lacks the
                    // physical feature; it is caught just below.
                    LicenseFactory.License.CheckFeatureLicensed(LicenseFeatures.RealIntegration);
                }
                catch (InvalidLicenseException)
                {
                    // The licence exception is swapped for a validation error carrying one
                    // message, so callers see it as a validation failure.
                    throw new ServiceValidationException()
                    {
                        ValidationErrors = new string[] { Resources.ValidationMessages.PhysicalNotLicensed }
                    };
                }
            }
            // This is a separate check rather than an else branch, but since the two types differ
            // at most one branch runs.
            if (machineType == MachineType.Cloud)
            {
                try
                {
                    LicenseFactory.License.CheckFeatureLicensed(LicenseFeatures.CloudIntegration);
                }
                catch (InvalidLicenseException)
                {
                    // Cloud failures are reported the same way as physical ones, with their own
                    // message.
                    throw new ServiceValidationException()
                    {
                        ValidationErrors = new string[] { Resources.ValidationMessages.CloudNotLicensed }
                    };
                }
            }
        }

        #endregion
    }
}
