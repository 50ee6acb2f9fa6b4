/*
 * Database-backed license source whose IsLatest answer is cached for a fixed interval, and whose
 * LoadLicense resets the state inherited from LicenseSource before building a license wrapper for
 * the configured product.
 */
using System;
using WellaNor.LicensingModel;

namespace WellaNor.Licensing.Model.Client
{
  internal class DatabaseLicenseSource : LicenseSource
  {
    private DateTime? lastIsLatestCheckTime;
    private bool isLatest;
    /// <summary>
    /// Five seconds; within this window after the last check, IsLatest returns the cached flag
    /// without checking again.
    /// </summary>
    private TimeSpan isLatestCheckInterval = new TimeSpan(0, 0, 5);

    public DatabaseLicenseSource(string productName, string productVersion)
    {
      ProductName = productName;
      ProductVersion = productVersion;
    }

    public override bool IsLatest
    {
      get
      {
        // The first read only starts the clock, so it falls inside the interval and returns the
        // stored flag.
        if (!lastIsLatestCheckTime.HasValue)
          lastIsLatestCheckTime = DateTime.Now;

        if ((DateTime.Now - lastIsLatestCheckTime.Value) < isLatestCheckInterval)
          return isLatest;

        lastIsLatestCheckTime = DateTime.Now;
        throw new NotImplementedException();
      }

      protected set { isLatest = value; }
    }

    public override void LoadLicense()
    {
      try
      {
        LicenseInitializationException = null;
        Initialized = true;
        IsLatest = true;

        XmlLicenseWrapper newLicense = new XmlLicenseWrapper(ProductName, ProductVersion);
        LicenseWrapper = newLicense;
        throw new NotImplementedException();
      }
      catch (InvalidLicenseException ex)
      {
        LicenseInitializationException = ex;
        throw;
      }
    }

    public override void Dispose()
    {
    }
  }
}
