/*
 * Wraps CIM_DataFile: a file on the host is either found with a query condition or bound directly
 * by its path, and can then be sized or deleted.
 */
using System;
using System.Management;

namespace WellaNor.Vrm.Agent.HyperV.ROOT.CIMV2
{
    /// <summary>
    /// CIM_DataFile: a file on the host, named by its full path with backslashes doubled.
    /// </summary>
    public class DataFile : WmiInstance
    {
        private const string ClassName = "CIM_DataFile";

        public DataFile(ManagementBaseObject theObject) : base(theObject)
        {
        }

        /// <summary>
        /// The key goes between the quotes unchanged, so a path given as C:\\vm\\a.vhd (backslashes
        /// doubled) yields CIM_DataFile.Name="C:\\vm\\a.vhd".
        /// </summary>
        public DataFile(ManagementScope mgmtScope, string keyName)
            : base(mgmtScope, new ManagementPath(string.Format("{0}.Name=\"{1}\"", ClassName, keyName)))
        {
        }

        public static DataFileCollection GetInstances(ManagementScope mgmtScope, string condition)
        {
            return new DataFileCollection(Query(mgmtScope, ClassName, condition));
        }

        public ulong FileSize { get { return Get<ulong>("FileSize"); } }

        /// <summary>
        /// Returns the numeric result InvokeMethod gives for Delete, which callers check
        /// themselves.
        /// </summary>
        public uint Delete()
        {
            return InvokeMethod("Delete");
        }

        public class DataFileCollection : WmiInstanceCollection<DataFile>
        {
            internal DataFileCollection(ManagementObjectCollection collection)
                : base(collection, item => new DataFile(item))
            {
            }
        }
    }
}
