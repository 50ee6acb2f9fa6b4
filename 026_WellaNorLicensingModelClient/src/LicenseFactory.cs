/*
 * Holds one process-wide License and lets callers build it from a file path or a stream; once the
 * current license reports Initialized, later calls do nothing unless forceInitialize is true.
 */
using System.IO;

namespace WellaNor.Licensing.Model.Client
{
  public static class LicenseFactory
  {
    /// <summary>
    /// Starts as a placeholder with empty product and source strings until one of the Initialize
    /// overloads runs.
    /// </summary>
    private static License license = new License(string.Empty, string.Empty, string.Empty);
    public static License License
    {
      get { return license;}
    }

    public static void Initialize(string productName, string productVersion, string licenseFilePath)
    {
        Initialize(productName, productVersion, licenseFilePath, false);
    }

    public static void Initialize(string productName, string productVersion, string licenseFilePath, bool forceInitialize)
    {
        if (!forceInitialize && license.Initialized)
            return;

        // The field is replaced before Initialize runs, so if Initialize throws, License already
        // returns the new instance.
        license = new License(productName, productVersion, licenseFilePath);
        license.Initialize();
    }

    public static void Initialize(string productName, string productVersion, Stream licenseStream)
    {
        Initialize(productName, productVersion, licenseStream, false);
    }

    public static void Initialize(string productName, string productVersion, Stream licenseStream, bool forceInitialize)
    {
        if (!forceInitialize && license.Initialized)
            return;

        license = new License(productName, productVersion, licenseStream);
        license.Initialize();
    }
  }
}
