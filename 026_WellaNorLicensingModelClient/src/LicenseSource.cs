/*
 * Base for license sources: holds the parsed license wrapper, guards access to it with Validate,
 * and reloads through the subclass's LoadLicense whenever IsLatest turns false. Validate checks
 * initialization, refreshes, then surfaces a stored load error, a missing license or an expired
 * one, all under a single lock. Subscribers to OnLicenseChanged are told after each successful
 * reload.
 */
using System;
using WellaNor.LicensingModel;

namespace WellaNor.Licensing.Model.Client
{
  internal abstract class LicenseSource : IDisposable
  {
    private readonly object lockObj = new object();
    private XmlLicenseWrapper licenseWrapper;
    private EventHandler OnLicenseChangedEvent;

    public LicenseSource()
    {
      // Expired licenses are rejected by Validate unless a caller turns this off.
      ThrowExceptionOnExpiredLicense = true;
    }

    public abstract bool IsLatest { get; protected set; }

    public event EventHandler OnLicenseChanged
    {
      add
      {
        EventHandler origValue;
        EventHandler compareValue;
        // Lock-free subscribe: combine against a snapshot and retry if another thread changed the
        // delegate in between.
        do
        {
          origValue = OnLicenseChangedEvent;
          EventHandler newValue = (EventHandler) Delegate.Combine(origValue, value);
          compareValue = System.Threading.Interlocked.CompareExchange(
            ref OnLicenseChangedEvent, newValue, origValue
            );
        } while (compareValue != origValue);
      }

      remove
      {
        EventHandler origValue;
        EventHandler compareValue;
        do
        {
          origValue = OnLicenseChangedEvent;
          EventHandler newValue = (EventHandler) Delegate.Remove(origValue, value);
          compareValue = System.Threading.Interlocked.CompareExchange(
            ref OnLicenseChangedEvent, newValue, origValue
            );
        } while (compareValue != origValue);
      }
    }

    public abstract void LoadLicense();

    public abstract void Dispose();

    #region Properties

    public XmlLicenseWrapper LicenseWrapper
    {
      get
      {
        Validate();
        return licenseWrapper;
      }
      set { licenseWrapper = value; }
    }

    public string ProductName { get; set; }

    public string ProductVersion { get; set; }

    public bool Initialized { get; set; }

    public InvalidLicenseException LicenseInitializationException
    {
      get
      {
        // Reading this property can itself trigger a reload, so the value reflects the source
        // after an up-to-date check.
        if (Initialized)
          EnsureLicenseIsUpToDate();
        return m_LicenseInitializationException;
      }
      protected set
      {
        m_LicenseInitializationException = value;
      }
    }

    private InvalidLicenseException m_LicenseInitializationException;

    public bool ThrowExceptionOnExpiredLicense { get; set; }

    #endregion

    #region Public methods

    public wellaNorLicenseProductFeature GetFeature(LicenseFeatures feature)
    {
      return GetFeature(feature.GetStringValue());
    }

    public wellaNorLicenseProductFeature GetFeature(string featureName)
    {
      Validate();
      return LicenseWrapper.GetFeature(featureName);
    }

    public void Validate()
    {
      lock (lockObj)
      {
        if (!Initialized)
        {
          throw new InvalidLicenseException(LicenseFailureReason.LicensingNotInitialized);
        }

        EnsureLicenseIsUpToDate();

        // A stored error only surfaces when no wrapper exists; if the subclass left an earlier
        // wrapper in place after a failed reload, that wrapper is still used.
        if (licenseWrapper == null && LicenseInitializationException != null)
          throw LicenseInitializationException;

        if (licenseWrapper == null)
          throw new InvalidLicenseException(LicenseFailureReason.LicensingNotInitialized);

        // ExpirationDate is read only when LicenseExpired is true, and its short date goes into
        // the message.
        if (ThrowExceptionOnExpiredLicense && licenseWrapper.LicenseExpired)
          throw new InvalidLicenseException(LicenseFailureReason.LicenseExpired,
                                            licenseWrapper.ExpirationDate.Value.ToShortDateString());
      }
    }

    #endregion

    private void EnsureLicenseIsUpToDate()
    {
      try
      {
        // IsLatest true skips the reload; subclasses clear it when their source changes.
        if (IsLatest)
          return;

        LoadLicense();
        if (OnLicenseChangedEvent != null)
          OnLicenseChangedEvent(this, new EventArgs());
      }
      catch (InvalidLicenseException ex)
      {
        // The subclass's own exception is replaced by a LicenseRejected one carrying its message,
        // so callers of Validate see a rejection rather than the raw load failure.
        LicenseInitializationException = new InvalidLicenseException(LicenseFailureReason.LicenseRejected, ex.Message);
      }
    }
  }
}
