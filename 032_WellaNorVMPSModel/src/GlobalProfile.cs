/*
 * Profile entity that exposes the inherited ID as ProfileID; that alias has no [DataMember], so it
 * is not serialized under its own name.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class GlobalProfile : VrmEntityWithDescription
    {
        public Guid ProfileID
        {
            get { return this.ID; }
            set { this.ID = value; }
        }
    }
}
