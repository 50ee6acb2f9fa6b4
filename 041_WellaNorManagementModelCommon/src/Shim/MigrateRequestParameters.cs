using System;
using System.Runtime.Serialization;
using WellaNor.Common.Utils;

namespace WellaNor.ManagementModel.Common.Shim
{
    /// <summary>
    /// Represents a MigrateRequestParameters - contains all data needed to migrate
    /// (vmotion,hyper-v migrate or xen vmotion) a Virtual Machine inside a migrate request
    /// </summary>
    [Serializable]
    public class MigrateRequestParameters
    {
        #region Data Members

        /// <summary>
        /// Gets or sets the reservation ID.
        /// </summary>
        [DataMember]
        public string ReservationId { get; set; }

        /// <summary>
        /// Gets or sets the destination cluster identifier.
        /// </summary>
        [DataMember]
        public string ClusterExternalReferenceId { get; set; }

        /// <summary>
        /// Gets or sets the destination datastore external reference identifier.
        /// </summary>
        [DataMember]
        public string DataStoreExternalReferenceId { get; set; }

        /// <summary>
        /// Gets or sets the name of the destination data store.
        /// </summary>
        [DataMember]
        public string DataStoreName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is data store cluster.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is data store cluster; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool IsDatastoreCluster { get; set; }
        #endregion

        #region Public methods
        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Each call serializes the whole object through SerializeUtils instead of formatting a
            // few fields. That costs more than a plain format string, so avoid calling it in tight
            // loops or where one value would do. Anything that reads or compares this text depends
            // on the serializer's output, not on a fixed format.
            return SerializeUtils.JsonSerializeEntity(this);
        }

        #endregion
    }

}
