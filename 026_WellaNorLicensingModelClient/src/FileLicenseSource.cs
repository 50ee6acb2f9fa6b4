/*
 * Loads a signed XML license from a file and keeps it current by watching that file. LoadLicense
 * takes the path from the constructor argument or the LicenseFilePath app setting, starts a file
 * watcher, then parses the file. The watcher's Created and Changed events clear IsLatest, so
 * LicenseSource reloads on its next up-to-date check. XML parsing failures are translated into
 * InvalidLicenseException with a matching failure reason.
 */
using System.Configuration;
using System.IO;
using System.Reflection;
using WellaNor.LicensingModel;

namespace WellaNor.Licensing.Model.Client
{
  internal class FileLicenseSource : LicenseSource
  {
    private const string LicenseAppSettingsName = "LicenseFilePath";
    private string licenseFilePath;
    private FileSystemWatcher watcher = new FileSystemWatcher();

    public FileLicenseSource(string productName, string productVersion, string licenseFilePath)
    {      
      this.licenseFilePath = licenseFilePath;
      ProductName = productName;
      ProductVersion = productVersion;
    }

    public override bool IsLatest { get; protected set; }

    public override void LoadLicense()
    {
      XmlLicenseWrapper newLicense = null;

      try 
      {
        // Initialized and IsLatest are set before any check, so a failed load still counts as
        // initialized, and EnsureLicenseIsUpToDate will not reload while IsLatest stays true; the
        // thrown exception is kept in LicenseInitializationException.
        LicenseInitializationException = null;
        Initialized = true;
        IsLatest = true;

        if (string.IsNullOrEmpty(licenseFilePath))
          licenseFilePath = ConfigurationManager.AppSettings[LicenseAppSettingsName];

        if (string.IsNullOrEmpty(licenseFilePath))
          throw new InvalidLicenseException(LicenseFailureReason.LicenseNotFound);

        // Relative paths are taken from the executing assembly's folder, e.g. "license.xml" with
        // the assembly in C:\app becomes C:\app\license.xml.
        if (!string.IsNullOrEmpty(licenseFilePath) && !Path.IsPathRooted(licenseFilePath))
          licenseFilePath =
            Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                                          licenseFilePath));
        if (!File.Exists(licenseFilePath))
          throw new InvalidLicenseException(LicenseFailureReason.LicenseNotFound, licenseFilePath);

        // Monitoring begins before parsing, so a later edit to a file that failed to parse still
        // triggers a reload.
        StartMonitoring();
      
        newLicense = LoadLicenseFromFile(licenseFilePath, ProductName, ProductVersion);
        LicenseWrapper = newLicense;
      }
      catch (InvalidLicenseException ex)
      {
        LicenseInitializationException = ex;
        throw;
      }
    }

    public override void Dispose()
    {
      if (watcher != null)
        watcher.Dispose();
    }

    /// <summary>
    /// Opens the file, lets the wrapper parse and verify it, and maps each XmlLicenseFailureReason
    /// to a LicenseFailureReason; a product mismatch reports the license's product name and version
    /// next to the expected ones.
    /// </summary>
    private static XmlLicenseWrapper LoadLicenseFromFile(string path, string productName, string productVersion)
    {
      XmlLicenseWrapper newLicense = null;

      using (Stream stream = File.OpenRead(path))
      {
        try
        {
          newLicense = new XmlLicenseWrapper(productName, productVersion);
          newLicense.Initialize(stream);
        }
        catch (XmlLicenseException ex)
        {
          switch (ex.FailureReason)
          {
            case XmlLicenseFailureReason.InvalidLicenseXml:
              throw new InvalidLicenseException(LicenseFailureReason.InvalidLicenseFile, path, ex.Message);
            case XmlLicenseFailureReason.InvalidSignature:
              throw new InvalidLicenseException(LicenseFailureReason.InvalidSignature);
            case XmlLicenseFailureReason.ProductMismatch:
              throw new InvalidLicenseException(LicenseFailureReason.ProductMismatch,
                                                newLicense.XmlLicense.product.name, newLicense.XmlLicense.product.version,
                                                productName, productVersion);
            default:
              throw new InvalidLicenseException(LicenseFailureReason.InvalidLicenseFile, path, ex.Message);
          }
        }
      }

      return newLicense;
    }

    #region Monitoring

    private void StartMonitoring()
    {
      // Already enabled means the handlers are attached, so a repeat load neither subscribes twice
      // nor retargets the watcher.
      if (string.IsNullOrEmpty(licenseFilePath) || watcher.EnableRaisingEvents) return;

      watcher.Changed += Watcher_Changed;
      watcher.Created += Watcher_Created;
      watcher.Path = Path.GetDirectoryName(licenseFilePath);
      watcher.Filter = Path.GetFileName(licenseFilePath);
      watcher.EnableRaisingEvents = true;
    }

    private void ProcessLicenseChangedEvent(string fullPath)
    {
      // A change event for a file that no longer exists leaves IsLatest untouched.
      if (!File.Exists(fullPath))
        return;
      IsLatest = false;
    }

    private void Watcher_Created(object sender, FileSystemEventArgs e)
    {
      ProcessLicenseChangedEvent(e.FullPath);
    }

    private void Watcher_Changed(object sender, FileSystemEventArgs e)
    {
      ProcessLicenseChangedEvent(e.FullPath);
    }

    #endregion Monitoring
  }
}
