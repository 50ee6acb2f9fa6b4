/*
 * Supplies disks to the importer by reading them out of a tar-format OVA fetched over a single
 * HTTP GET. Initialize opens the GET and wraps its response in a forward-only tar reader.
 * UploadVmdk moves that reader to the disk's entry by name and copies the bytes into the POST for
 * the lease device URL, counting them toward progress.
 */
using System;
using System.IO;
using System.IO.Compression;
using WellaNor.Vrm.Agent.Common.Configuration;
using WellaNor.Vrm.Agent.Common.Model;
using WellaNor.Repository.Tracking;
using ICSharpCode.SharpZipLib.Tar;
using Vim = EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
  internal class VSphereOvaImporter: VSphereAbstractImporter, IDisposable
  {
    private TarInputStream ovaStream;

    public VSphereOvaImporter(Evteto.VSphereInterface.VSphereServer vSphereServer, VSphereImportOvfRequestData requestData, Vim.OvfCreateImportSpecResult importSpec):base(vSphereServer,requestData,importSpec)
    {
    }

    protected override void Initialize()
    {
      var request = CreateHttpGetRequest(requestData.ServerInfo);
      // This stream is forward-only and shared by all disk uploads; a retry calls Initialize
      // again, which restarts reading from the beginning of the archive.
      ovaStream = new TarInputStream(request.GetResponse().GetResponseStream());
    }

    protected override void UploadVmdk(Vim.HttpNfcLeaseDeviceUrl deviceUrl, long fileSizeBytes, string fileName, Vim.HttpNfcLeaseInfo leaseInfo)
    {
      // Positions the tar reader at the named entry so the read loop below copies that entry's
      // data.
      var entry = GetOvaEntry(fileName);

      var request = CreatePostVmdkRequest(deviceUrl.url, fileSizeBytes, deviceUrl.sslThumbprint);
      var buffer = new byte[CommonSettings.Core.OvfUploadBufferSizeBytes];
      var bytesRead = 0;

      using (var requestStream = new BufferedStream(request.GetRequestStream()))
      {
        while ((bytesRead = ovaStream.Read(buffer, 0, buffer.Length)) > 0)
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

    public override void Dispose()
    {
      // Releases the tar reader and the HTTP response stream it wraps.
      ovaStream.Dispose();
    }

    private TarEntry GetOvaEntry(string entryName)
    {
      TarEntry potentialEntry;

      // Entries are scanned only forward from the current position; reaching the end of the
      // archive without a name match throws.
      while ((potentialEntry = ovaStream.GetNextEntry()) != null)
      {
        if (potentialEntry.Name == entryName)
        {
          return potentialEntry;
        }
      }

      throw new ImportOvfException(string.Format("[{0}] Entry '{1}' not found in OVA archive", requestData.Machine.Name, entryName));
    }
  }
}
