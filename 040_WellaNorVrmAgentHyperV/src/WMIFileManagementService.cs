/*
 * Deletes files, checks whether they exist and reads their size on a WMI host, using the DataFile
 * class in the common information model namespace on the server of the given scope.
 */
using System.Management;
using WellaNor.Vrm.Agent.HyperV.ROOT.CIMV2;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class WmiFileManagementService : WmiManagerService
    {
        public WmiFileManagementService(ManagementScope managementScope)
            : base(managementScope.Options, managementScope.Path.Server, WmiNamespaces.CommonInformationModel)
        {
        }

        public void DeleteFile(string path)
        {
            var dataFile = new DataFile(ManagementScope, GetWmiEscapedPath(path));
            dataFile.Delete();
        }

        public bool FileExists(string path)
        {
            // Backslashes are doubled first and quotes escaped second, so C:\a'b becomes name =
            // 'C:\\a\'b'. A match count of zero means no such file exists.
            string where = string.Format("name = '{0}'", GetWmiEscapedPath(path).Replace("'", @"\'"));
            return DataFile.GetInstances(ManagementScope, where).Count > 0;
        }

        public ulong FileSizeInBytes(string path)
        {
            var dataFile = new DataFile(ManagementScope, GetWmiEscapedPath(path));
            return dataFile.FileSize;
        }

        private string GetWmiEscapedPath(string path)
        {
            return path.Replace(@"\", @"\\");
        }
    }
}
