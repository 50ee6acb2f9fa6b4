/*
 * Adds description, unique ID and flags to the named Guid entity. Its contract namespace is the
 * common base-model one, not the VMPS model one.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.Common.BaseModel")]
    public class VrmEntity : VrmEntityBase
    {
        #region MEMBERS
        #region DESCRIPTION
        [DataMember]
        public string Description { get; set; }
        #endregion

        #region UNIQUEID
        [DataMember]
        public string UniqueID { get; set; }
        #endregion

        #region FLAGS
        [DataMember]
        public long Flags { get; set; }
        #endregion
        #endregion
    }
}
