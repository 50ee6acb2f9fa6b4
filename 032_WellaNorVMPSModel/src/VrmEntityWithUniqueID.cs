/*
 * Abstract base that adds a string UniqueID. Its contract namespace is Common.BaseModel, not the
 * VMPS.Model namespace its siblings use.
 */
using System;
using System.Runtime.Serialization;
using WellaNor.Common.BaseModel;

namespace WellaNor.VMPS.Model
{
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.Common.BaseModel")]
    public abstract class VrmEntityWithUniqueID : VrmEntityBase
    {
        [DataMember]
        public string UniqueID { get; set; }
        
    }
}
