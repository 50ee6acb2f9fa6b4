// Stand-in for the outside native licence library (its managed wrapper UnmanagedCLicenseApi, the
// lookup answer and its exceptions) that 009's LicensingHelpers validates serial numbers through.
// Neither the library nor its verifying data are here, so every serial number is refused.
namespace WellaNor.Core.Licensing
{
    using System;
    using WellaNor.Core.Licensing.Entity;
    using WellaNor.Core.Licensing.Exceptions;

    /// <summary>
    /// Looks serial numbers up through the native licence library. That library and its verifying
    /// data are not part of this product's sources, so no serial number can be verified and every
    /// lookup is refused.
    /// </summary>
    public class UnmanagedCLicenseApi
    {
        public LookupResponse LookupSerialNumber(string serialNumber)
        {
            if (string.IsNullOrEmpty(serialNumber))
            {
                throw new LicenseInvalidException("The serial number is empty.");
            }

            throw new LicenseApiException("The licence library is not available; the serial number cannot be verified.");
        }
    }
}

namespace WellaNor.Core.Licensing.Entity
{
    /// <summary>
    /// The licence library's answer for a serial number it recognised.
    /// </summary>
    public class LookupResponse
    {
        public string SerialNumber { get; set; }
    }
}

namespace WellaNor.Core.Licensing.Exceptions
{
    using System;

    public class LicenseApiException : Exception
    {
        public LicenseApiException(string message) : base(message) { }
    }

    public class LicenseInvalidException : Exception
    {
        public LicenseInvalidException(string message) : base(message) { }
    }

    public class LicenseNotFoundException : Exception
    {
        public LicenseNotFoundException(string message) : base(message) { }
    }
}
