/*
 * Pairs a VM template with a group and an optional cost range, and derives a string Key from the
 * two IDs so that options can be told apart by that pair.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    /// <summary>
    /// Encapsulates a virtual machine template, group and their combined min and max cost.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class VirtualMachineRequestOption
    {
        private VirtualMachineTemplate _template;
        private GroupBase _group;
        /// <summary>
        /// Nullable, so a missing cost stays distinct from a cost of zero.
        /// </summary>
        private decimal? _minCost;
        private decimal? _maxCost;

        [DataMember]
        public VirtualMachineTemplate Template
        {
            get { return _template; }
            set { _template = value; }
        }

        [DataMember]
        public GroupBase Group
        {
            get { return _group; }
            set { _group = value; }
        }

        [DataMember]
        public decimal? MinCost
        {
            get { return _minCost; }
            set { _minCost = value; }
        }

        [DataMember]
        public decimal? MaxCost
        {
            get { return _maxCost; }
            set { _maxCost = value; }
        }


        /// <summary>
        /// Key = TemplateId immediately followed by GroupId
        /// </summary>
        public string Key
        {
            // Each Guid prints in its 36-character default format, so the key is always 72
            // characters long; a null template or group contributes Guid.Empty in its place.
            get { return string.Format("{0}{1}", _template == null ? Guid.Empty : _template.ID, _group == null ? Guid.Empty : _group.ID); }
        }

        public VirtualMachineRequestOption()
        {
        }

        /// <summary>
        /// Stores the arguments as given, with no checks for null or that minCost is at most
        /// maxCost.
        /// </summary>
        public VirtualMachineRequestOption(VirtualMachineTemplate template, GroupBase group, decimal? minCost, decimal? maxCost)
        {
            _template = template;
            _group = group;
            _minCost = minCost;
            _maxCost = maxCost;
        }
    }
}
