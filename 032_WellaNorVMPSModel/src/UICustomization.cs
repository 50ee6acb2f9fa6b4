/*
 * Serializable set of switches and column lists that a UI reads to decide which dashboard, grids,
 * export actions and fields it shows, and which page it opens first.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    /// <summary>
    /// Intended to be used by java UI to control UI experience for users.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class UICustomization : VrmEntity
    {
        [DataMember]
        public bool ShowDashboard { get; set; }

        [DataMember]
        public bool ShowVMGrid { get; set; }

        [DataMember]
        public bool ShowVMGridMultiSelect { get; set; }

        [DataMember]
        public bool ShowVMGridFilters { get; set; }

        [DataMember]
        public bool ShowVMGridExport { get; set; }
        
        [DataMember]
        public bool ShowVMGridExtraColumns { get; set; }

        /// <summary>
        /// Has no initializer, so it is null until assigned or deserialized.
        /// </summary>
        [DataMember]
        public List<string> VMGridDefaultColumns { get; set; }

        [DataMember]
        public bool ShowPendingRequestsGrid { get; set; }

        [DataMember]
        public bool ShowPendingRequestGridExport { get; set; }

        [DataMember]
        public bool ShowReclaimGrid { get; set; }

        [DataMember]
        public bool ShowReclaimGridExport { get; set; }

        [DataMember]
        public bool ShowReclaimColumns { get; set; }

        [DataMember]
        public bool ShowExpiringGrid { get; set; }

        [DataMember]
        public bool ShowExpiringGridExport { get; set; }

        [DataMember]
        public bool ShowRecentEventsGrid { get; set; }

        [DataMember]
        public bool ShowRecentEventsGridExport { get; set; }

        /// <summary>
        /// Also null until set; it holds field names as plain strings.
        /// </summary>
        [DataMember]
        public List<string> RequestVMShownFields { get; set; }


        /// <summary>
        /// Defaults to the enum's zero value when not assigned.
        /// </summary>
        [DataMember]
        public DefaultPageType DefaultInitialPage { get; set; }


        /// <summary>
        /// A non-nullable DateTime, so an unset value is DateTime.MinValue rather than null.
        /// </summary>
        [DataMember]
        public System.DateTime LastModified { get; set; }

    }
}
