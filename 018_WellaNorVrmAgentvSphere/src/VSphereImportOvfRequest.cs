/*
 * Creates a virtual machine from an OVF descriptor, or from an OVA tar archive that holds one. The
 * request first finds the target folder, resource pool and datastore. It then asks the OVF manager
 * for an import specification from the downloaded descriptor and the property values, and hands
 * that specification to an OVF or OVA importer. The importer is chosen by the same URL test as the
 * descriptor reading. The importer uploads the package and returns the new machine's reference,
 * from which the machine's properties are set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Tar;
using WellaNor.Vrm.Agent.Common.Model;
using EvteTo.vSphere;
using Evteto.VSphereInterface;

namespace WellaNor.Vrm.Agent.vSphere
{
    /// <summary>
    /// Adds the package's location and its property values to the machine taken by the base create
    /// data.
    /// </summary>
    internal class VSphereImportOvfRequestData : VSphereCreateRequestData
    {
        public VSphereImportOvfRequestData(VSphereVirtualMachine machine, OvfServerInfo serverInfo, Dictionary<string, string> properties)
            : base(machine)
        {
            ServerInfo = serverInfo;
            Properties = properties;
        }

        public OvfServerInfo ServerInfo { get; private set; }

        /// <summary>Values for the package's own properties, by property name.</summary>
        public Dictionary<string, string> Properties { get; private set; }
    }

    /// <summary>
    /// Creates the machine from an OVF package (a descriptor beside its disk files) or an OVA
    /// archive: the server builds an import specification from the descriptor, the disks are
    /// uploaded through the import lease, and the new machine's details are read back.
    /// </summary>
    internal class VSphereImportOvfRequest : VSphereCreateRequest<VSphereImportOvfRequestData>
    {
        public VSphereImportOvfRequest(VSphereImportOvfRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer)
            : base(requestData, hypervisorData, vsphereServer)
        {
        }

        private bool IsOva
        {
            // Decided by the URL path alone, ignoring case and any query string; for example, a
            // path ending in "/appliance.OVA" with "?x=1" after it counts as OVA.
            get { return RequestData.ServerInfo.Url.AbsolutePath.EndsWith(".ova", StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>The descriptor: the OVF file itself, or the .ovf entry of an OVA archive.</summary>
        private string GetOvfDescriptor()
        {
            // Each call makes a new HTTP GET. Because the call sits inside the retry lambda below,
            // every retry downloads the descriptor again.
            var request = VSphereAbstractImporter.CreateHttpGetRequest(RequestData.ServerInfo);
            using (var response = request.GetResponse())
            using (var stream = response.GetResponseStream())
            {
                if (!IsOva)
                {
                    return new StreamReader(stream, Encoding.UTF8).ReadToEnd();
                }
                // Tar entries are scanned in order, and the first name ending in ".ovf" is read.
                // Reading the tar stream returns only that entry's bytes, so the reader yields
                // just the descriptor.
                using (var archive = new TarInputStream(stream, Encoding.UTF8))
                {
                    TarEntry entry;
                    while ((entry = archive.GetNextEntry()) != null)
                    {
                        if (entry.Name.EndsWith(".ovf", StringComparison.OrdinalIgnoreCase))
                        {
                            return new StreamReader(archive, Encoding.UTF8).ReadToEnd();
                        }
                    }
                }
            }
            // Reached only for an OVA whose entries include no ".ovf" name; a plain OVF always
            // returns above.
            throw new ImportOvfException(string.Format("[{0}] The OVA archive has no OVF descriptor", RequestData.Machine.Name));
        }

        protected override void ExecuteImpl()
        {
            var folderMoRef = GetFolderMoRef();
            var resourcePoolMoRef = GetResourcePoolMoRef(GetComputeResourceMoRef());
            var configTarget = GetConfigTarget();
            // The datastore is matched by exact, case-sensitive name against the datastores of the
            // config target; an unknown name stops the import before anything is sent.
            var dataStoreInfo = configTarget.datastore.FirstOrDefault(x => x.name == RequestData.Machine.DefaultDataStoreName);
            if (dataStoreInfo == null)
            {
                throw new ArgumentException(string.Format(Resource.InvalidaDataStoreTemplate, RequestData.Machine.DefaultDataStoreName));
            }

            var importSpecParams = new OvfCreateImportSpecParams
            {
                entityName = RequestData.Machine.Name,
                propertyMapping = RequestData.Properties.Select(p => new KeyValue { key = p.Key, value = p.Value }).ToArray()
            };
            var importSpec = RetryRequestWrapper.Execute(() => VimService.CreateImportSpec(ServiceContent.ovfManager, GetOvfDescriptor(), resourcePoolMoRef, dataStoreInfo.datastore.datastore, importSpecParams));
            if (importSpec.error != null && importSpec.error.Length > 0)
            {
                // All errors are reported in one exception; for example, errors "A" and "B" for
                // machine "vm1" give "[vm1] A; B".
                throw new ImportOvfException(string.Format("[{0}] {1}", RequestData.Machine.Name, string.Join("; ", importSpec.error.Select(e => e.localizedMessage))));
            }

            // The importer must match the package kind, because only an OVA needs the disks taken
            // out of the archive. The using block disposes it even when the import fails.
            VSphereAbstractImporter importer = IsOva
                ? (VSphereAbstractImporter)new VSphereOvaImporter(VSphereServer, RequestData, importSpec)
                : new VSphereOvfImporter(VSphereServer, RequestData, importSpec);
            using (importer)
            {
                var virtualMachineMoRef = importer.ImportOvf(resourcePoolMoRef, folderMoRef, HostMoRef);
                // The details of the new machine are read back from the reference the importer
                // returned.
                SetMachineProperties(virtualMachineMoRef);
            }
        }
    }
}
