/*
 * Wraps Win32_ComputerSystemProduct instances. GetInstances queries the class in the given scope
 * through the inherited Query, and the nested collection wraps each result with its factory
 * lambda.
 */
using System;
using System.Management;

namespace WellaNor.Vrm.Agent.HyperV.ROOT.CIMV2
{
    /// <summary>
    /// Win32_ComputerSystemProduct: the host hardware; its UUID is the host's identity.
    /// </summary>
    public class ComputerSystemProduct : WmiInstance
    {
        private const string ClassName = "Win32_ComputerSystemProduct";

        public ComputerSystemProduct(ManagementBaseObject theObject) : base(theObject)
        {
        }

        public static ComputerSystemProductCollection GetInstances(ManagementScope mgmtScope, EnumerationOptions enumOptions)
        {
            return new ComputerSystemProductCollection(Query(mgmtScope, ClassName, enumOptions));
        }

        /// <summary>
        /// Returned as the string WMI reports, with no parsing or normalizing here, so callers
        /// comparing identities must agree on case and format.
        /// </summary>
        public string UUID { get { return Get<string>("UUID"); } }

        public class ComputerSystemProductCollection : WmiInstanceCollection<ComputerSystemProduct>
        {
            internal ComputerSystemProductCollection(ManagementObjectCollection collection)
                : base(collection, item => new ComputerSystemProduct(item))
            {
            }
        }
    }
}
