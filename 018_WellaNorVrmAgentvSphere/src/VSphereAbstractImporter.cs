/*
 * Streams the disks of an OVF or OVA package into vSphere through an HTTP NFC lease. ImportOvf
 * asks vSphere to import the vApp and polls until the lease is ready. It then pairs each lease
 * device URL with the import-spec file item of the same key and passes the pair to
 * UploadVmdkWithRetry, which calls the subclass's UploadVmdk. Subclasses supply the disk source
 * through Initialize and UploadVmdk, and they add to the shared bytesAlreadyUploaded counter, from
 * which PercentUploaded reports lease progress. The static request builders create the POST that
 * sends a disk to the host and the GET that fetches the package, with optional thumbprint pinning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using WellaNor.Common;
using WellaNor.Vrm.Agent.Common.Configuration;
using WellaNor.Vrm.Agent.Common.Model;
using WellaNor.Repository.Tracking;
using Vim = EvteTo.vSphere;
using EvteTo.Cafe;

namespace WellaNor.Vrm.Agent.vSphere
{
  internal abstract class VSphereAbstractImporter: IDisposable
  {
    protected Evteto.VSphereInterface.VSphereServer vSphereServer;
    protected VSphereImportOvfRequestData requestData;
    protected Vim.OvfCreateImportSpecResult importSpec;

    /// <summary>
    /// Running byte count across all disks of this import; subclasses add to it while streaming,
    /// and UploadVmdkWithRetry rolls it back when a disk attempt fails.
    /// </summary>
    protected long bytesAlreadyUploaded;

    /// <summary>
    /// Sum of the sizes of all file items in the import spec; 0 when the spec has no file items,
    /// which keeps PercentUploaded from dividing by zero.
    /// </summary>
    protected long TotalBytesToBeUploaded
    {
      get
      {
        var fileItems = importSpec.fileItem;

        if (fileItems == null)
          return 0;

        return fileItems.Sum(fi => fi.size);
      }
    }

    protected int PercentUploaded
    {
      get
      {
        if (TotalBytesToBeUploaded == 0)
          return 0;

        // Example: 250 of 1000 bytes gives 100.0 * 0.25 = 25; the cast truncates, so 999 of 1000
        // gives 99.
        return (int)(100.0 * ((double) bytesAlreadyUploaded/(double) TotalBytesToBeUploaded));
      }
    }

    protected VSphereAbstractImporter(Evteto.VSphereInterface.VSphereServer vSphereServer, VSphereImportOvfRequestData requestData, Vim.OvfCreateImportSpecResult importSpec)
    {
      this.vSphereServer = vSphereServer;
      this.requestData = requestData;
      this.importSpec = importSpec;

      // Initialize runs inside the base constructor, before any derived constructor body, so an
      // override must not rely on fields the subclass sets there.
      Initialize();
    }

    /// <summary>
    /// Prepares the disk source; it is called once at construction and again before each retry of a
    /// disk upload.
    /// </summary>
    protected abstract void Initialize();

    protected abstract void UploadVmdk(Vim.HttpNfcLeaseDeviceUrl deviceUrl, long fileSizeBytes, string fileName, Vim.HttpNfcLeaseInfo leaseInfo);

    public abstract void Dispose();

    public Vim.ManagedObjectReference ImportOvf(Vim.ManagedObjectReference resourcePoolMoRef, Vim.ManagedObjectReference folderMoRef, Vim.ManagedObjectReference hostMoRef)
    {
      // ImportVApp returns a lease whose device URLs cannot be used until the lease reaches the
      // ready state.
      var httpNfcLeaseMoRef = vSphereServer.VimService.ImportVApp(resourcePoolMoRef, importSpec.importSpec, folderMoRef, hostMoRef);
      var httpNfcLeaseInfo = WaitForLeaseToBeReady(httpNfcLeaseMoRef);

      try
      {
        foreach (var deviceUrl in httpNfcLeaseInfo.deviceUrl)
        {
          // A device URL receives only the file items whose deviceId equals its importKey; a URL
          // with no matching item gets no upload.
          foreach (var fileItem in importSpec.fileItem)
          {
            if (deviceUrl.importKey == fileItem.deviceId)
            {
              UploadVmdkWithRetry(deviceUrl, fileItem, httpNfcLeaseInfo);
            }
          }
        }

        // Progress is set to 100 explicitly before completing, because the per-chunk updates are
        // best effort and their failures are ignored.
        vSphereServer.VimService.HttpNfcLeaseProgress(httpNfcLeaseInfo.lease, 100);
        vSphereServer.VimService.HttpNfcLeaseComplete(httpNfcLeaseInfo.lease);

        return httpNfcLeaseInfo.entity;
      }
      catch (Exception ex)
      {
        // Any failure, including a disk whose retries ran out, aborts the lease before rethrowing;
        // when the exception has an inner exception, that inner one is thrown instead.
        vSphereServer.VimService.HttpNfcLeaseAbort(httpNfcLeaseMoRef, null);

        if (ex.InnerException != null)
          throw ex.InnerException;

        throw;
      }
    }

    private void UploadVmdkWithRetry(Vim.HttpNfcLeaseDeviceUrl deviceUrl, Vim.OvfFileItem fileItem, Vim.HttpNfcLeaseInfo leaseInfo)
    {
      int attempt = 0;
      // Snapshot taken so a failed attempt can undo the bytes it counted, which keeps progress
      // from overshooting on a retry.
      long bytesUploadedBeforeThisFile = bytesAlreadyUploaded;

      while (true)
      {
        attempt++;

        Logs.WriteInfoFormatted("[{0}] Beginning to upload virtual machine disk '{1}' (attempt {2}/{3}).",
          requestData.Machine.Name,
          fileItem.path,
          attempt,
          CommonSettings.Core.OvfUploadVmdkRetries);

        // The first attempt uses the source opened by the constructor; later attempts reopen it so
        // the partial read from the failed attempt is not continued.
        if (attempt > 1)
        {
          // if this is a retry, re-init the importer
          Initialize();
        }

        try
        {
          UploadVmdk(deviceUrl, fileItem.size, fileItem.path, leaseInfo);
          break;
        }
        catch (Exception e)
        {
          // With a setting of 3, attempts 1 and 2 log a warning and loop, and a failure on attempt
          // 3 is rethrown to ImportOvf; a setting of 1 or less rethrows the first failure.
          if (attempt >= CommonSettings.Core.OvfUploadVmdkRetries)
          {
            // we've exceeded the retry count so we're done retrying
            throw;
          }

          Logs.WriteWarningFormatted("[{0}] Encountered error while uploading virtual machine disk '{1}' (attempt {2}/{3}). Error: {4}",
            requestData.Machine.Name,
            fileItem.path,
            attempt,
            CommonSettings.Core.OvfUploadVmdkRetries,
            e.Message);

          // reset the bytes uploaded to be the same as after the last good file
          bytesAlreadyUploaded = bytesUploadedBeforeThisFile;
        }
      }

      Logs.WriteInfoFormatted("[{0}] Successfully uploaded virtual machine disk '{1}'",
        requestData.Machine.Name,
        fileItem.path);
    }

    /// <summary>
    /// Polls all properties of the lease every 100 ms until its state is ready or error, then
    /// returns the lease info read in the last poll.
    /// </summary>
    private Vim.HttpNfcLeaseInfo WaitForLeaseToBeReady(Vim.ManagedObjectReference httpNfcLeaseMoRef)
    {
      Logs.WriteInfoFormatted("[{0}] Initializing lease", requestData.Machine.Name);

      Dictionary<string, Vim.DynamicProperty> dynamicPropertyMap = null;
      string leaseState = null;

      while (true)
      {
        // The callback fills dynamicPropertyMap and leaseState, and Wait blocks until it has run,
        // so both are set before the checks below.
        vSphereServer.PropertyFetcher.GetPropertiesAsync(
          Evteto.VSphereInterface.PropertyFetcher.Object(httpNfcLeaseMoRef),
          Evteto.VSphereInterface.PropertyFetcher.AllProperties(Evteto.VSphereInterface.ManagedObjectType.HttpNfcLease),
          delegate(Vim.ObjectContent objectSpec)
            {
              dynamicPropertyMap = objectSpec.propSet.ToDictionary(p => p.name, p => p);
              var stateProperty = dynamicPropertyMap["state"];

              var valueArray = (System.Xml.XmlNode[])stateProperty.val;
              leaseState = valueArray[1].Value;
            }
          ).Wait();

        if (leaseState == "ready")
        {
          break;
        }

        if (leaseState == "error")
        {
          // An error state ends the wait with an ImportOvfException that carries the lease fault's
          // localized message.
          var error = ((Vim.LocalizedMethodFault)dynamicPropertyMap["error"].val).localizedMessage;
          throw new ImportOvfException(string.Format("[{0}] Failed to initialize lease. Error: {1}", requestData.Machine.Name, error));

        }

        Thread.Sleep(100);
      }

      var httpNfcLeaseInfo = (Vim.HttpNfcLeaseInfo)dynamicPropertyMap["info"].val;

      Logs.WriteInfoFormatted("[{0}] Successfully initialized lease", requestData.Machine.Name);

      return httpNfcLeaseInfo;
    }

    protected static HttpWebRequest CreatePostVmdkRequest(string url, long fileSizeBytes, string thumbprint)
    {
      var request = (HttpWebRequest) WebRequest.Create(url);
      request.Method = "POST";
      request.ContentType = "application/x-vnd.evteto-streamVmdk";
      // Chunked, unbuffered sending lets a disk stream straight from its source without being held
      // in memory; ReadWriteTimeout allows 10 minutes per read or write.
      request.KeepAlive = false;
      request.SendChunked = true;
      request.ReadWriteTimeout = 600000;
      request.Timeout = CommonSettings.Core.OvfPostResponseTimeoutMillis;

      // Content length is set only for a positive size; 0 leaves it unset.
      if (fileSizeBytes > 0)
      {
        request.ContentLength = fileSizeBytes;
      }

      request.AllowWriteStreamBuffering = false;

      if (!string.IsNullOrWhiteSpace(thumbprint))
      {
        // The thumbprint may be a comma-separated list, so "A,B" accepts a server certificate that
        // matches either value; an empty or whitespace value leaves default certificate validation
        // in place.
        var expectedThumbprints = thumbprint.Split(',');

        var messageHandler = new ServerAuthenticationMessageHandler(
          cert => TrustedCertificateValidator.ValidateWithThumbprints(cert, expectedThumbprints));

        request.ServerCertificateValidationCallback = messageHandler.ServerCertificateValidationCallback;
      }
      
      return request;
    }

    /// <summary>
    /// Convenience overload that takes the URL, credentials, proxy, certificate policy and
    /// thumbprint from an OvfServerInfo.
    /// </summary>
    public static HttpWebRequest CreateHttpGetRequest(OvfServerInfo serverInfo)
    {
      return CreateHttpGetRequest(serverInfo.Url, serverInfo.Credentials, serverInfo.Proxy, serverInfo.TrustAllCerts, serverInfo.Thumbprint);
    }

    public static HttpWebRequest CreateHttpGetRequest(Uri url, NetworkCredential credentials = null, WebProxy proxy = null, bool trustAllCerts = false, string thumbprint = null)
    {
      var request = (HttpWebRequest)WebRequest.Create(url);
      request.Method = "GET";
      request.Timeout = CommonSettings.Core.OvfGetResponseTimeoutMillis;

      if (credentials != null)
      {
        Logs.WriteInfoFormatted("[{0}] Authenticating with user '{1}'", url, credentials.UserName);

        // The Basic authorization header is built directly as base64 of the ASCII bytes of
        // "user:password" and added to this request.
        string auth = string.Format("{0}:{1}", credentials.UserName, credentials.Password);
        string enc = Convert.ToBase64String(Encoding.ASCII.GetBytes(auth));
        string cred = "Basic " + enc;
        request.Headers.Add("Authorization", cred);
      }

      if (proxy != null)
      {
        Logs.WriteInfoFormatted("[{0}] Using proxy server '{1}'", url, proxy.Address);

        request.Proxy = proxy;
      }

      // With trustAllCerts set, only a log line is written and no thumbprint callback is attached;
      // otherwise a non-empty thumbprint list pins the server certificate as in
      // CreatePostVmdkRequest.
      if (trustAllCerts)
      {
        Logs.WriteInfoFormatted(
          "[{0}] 'EvteTo.Ovf.TrustAllCertificates' custom property is set to 'true'. Certificate validation will not be performed.", url);
      }
      else
      {
        if (!string.IsNullOrWhiteSpace(thumbprint))
        {
          var expectedThumbprints = thumbprint.Split(',');

          var messageHandler = new ServerAuthenticationMessageHandler(
            cert => TrustedCertificateValidator.ValidateWithThumbprints(cert, expectedThumbprints));

          request.ServerCertificateValidationCallback = messageHandler.ServerCertificateValidationCallback;
        }
      }

      return request;
    }
      
  }
}
