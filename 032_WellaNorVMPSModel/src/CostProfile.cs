using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    /// <summary>
    /// Represents the basic cost information used in various widgets/grids in the UI for billing.
    /// <para>
    /// Costs are importable and exportable so that UI user can perform billing operations offline.
    /// </para>
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class CostProfile : VrmEntity
    {
        /// <summary>
        /// Identifier or Key.
        /// </summary>
        /// <remarks>
        /// Added for compatability with UI
        /// </remarks>
        public Guid CostProfileID
        {
            // An alias for ID, so setting either one changes both.
            get { return ID; }
            set { ID = value; }
        }

        /// <summary>
        /// Decimal keeps amounts exact for billing.
        /// </summary>
        [DataMember]
        public decimal MemoryCost { get; set; }

        [DataMember]
        public decimal DiskCost { get; set; }

        [DataMember]
        public decimal CpuCost { get; set; }
    }
}
