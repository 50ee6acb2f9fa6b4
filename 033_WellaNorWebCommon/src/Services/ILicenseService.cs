using WellaNor.Common.Enums;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// Provides for ensuring we stay licensed past our permitted limits.
    /// </summary>
    public interface ILicenseService
    {
        /// <summary>
        /// Validates that the current type of machine can be accepted
        /// in the current license.
        /// </summary>
        /// <param name="machineType">Type of machine</param>
        void ValidateLicenseForType(MachineType machineType);
    }
}
