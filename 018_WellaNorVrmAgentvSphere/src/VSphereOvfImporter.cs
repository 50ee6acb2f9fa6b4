/*
 * Supplies disks to the importer from the folder that holds an OVF descriptor. Each disk is
 * fetched with its own HTTP GET, whose URL is the descriptor's folder plus the disk's file name,
 * and the response is copied into the POST for the lease device URL while the bytes are counted
 * toward progress.
 */
using System;
using System.IO;
using WellaNor.Vrm.Agent.Common.Configuration;
using WellaNor.Vrm.Agent.Common.Model;
using WellaNor.Repository.Tracking;
using Evteto.VSphereInterface;
using Vim = EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
  internal class VSphereOvfImporter: VSphereAbstractImporter, IDisposable
  {
    string ovfFolderUriString;

    public VSphereOvfImporter(VSphereServer vSphereServer, VSphereImportOvfRequestData requestData, Vim.OvfCreateImportSpecResult importSpec):base(vSphereServer,requestData,importSpec)
    {
      var uriString = requestData.ServerInfo.Url.OriginalString;
      var lastSlash = uriString.LastIndexOf('/');
      ovfFolderUriString = uriString.Substring(0, lastSlash + 1);
    }

    /// <summary>
    /// Nothing to prepare: each upload opens a fresh GET, so a retry starts the disk from its first
    /// byte without any reset here.
    /// </summary>
    protected override void Initialize()
    {
    }

    protected override void UploadVmdk(Vim.HttpNfcLeaseDeviceUrl deviceUrl, long fileSizeBytes, string fileName, Vim.HttpNfcLeaseInfo leaseInfo)
    {
      // The file name from the import spec is appended to the folder string as-is.
      var fileUri = new Uri(string.Format("{0}{1}", ovfFolderUriString, fileName));
      var fileRequest = CreateHttpGetRequest(fileUri, requestData.ServerInfo.Credentials, requestData.ServerInfo.Proxy, requestData.ServerInfo.TrustAllCerts, 
        requestData.ServerInfo.Thumbprint);
      var postVmdkRequest = CreatePostVmdkRequest(deviceUrl.url, fileSizeBytes, deviceUrl.sslThumbprint);

      var buffer = new byte[CommonSettings.Core.OvfUploadBufferSizeBytes];
      var bytesRead = 0;

      using (var fileStream = new BufferedStream(fileRequest.GetResponse().GetResponseStream()))
      using (var requestStream = new BufferedStream(postVmdkRequest.GetRequestStream()))
      {
        while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) > 0)
        {
          requestStream.Write(buffer, 0, bytesRead);
          bytesAlreadyUploaded += bytesRead;

          try
          {
            vSphereServer.VimService.HttpNfcLeaseProgress(leaseInfo.lease, PercentUploaded);
          }
          catch
          {
            // can fail in cases where there is no active lease -- not worth dying over, just ignore
          }
        }
      }
    }

    /// <summary>
    /// No stream is held between uploads, so there is nothing to release.
    /// </summary>
    public override void Dispose()
    {
    }
  }
}
