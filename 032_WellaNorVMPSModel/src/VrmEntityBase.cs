/*
 * Gives every VMPS entity a Guid ID from BaseEntity plus a Name. It also gives them Copy, which
 * overwrites all public properties by reflection. Through BaseEntity, two entities with the same
 * non-empty Guid are Equal whatever their other fields hold, and Guid.Empty marks an entity as
 * transient.
 */
using System;
using System.Runtime.Serialization;
using System.Reflection;

namespace WellaNor.VMPS.Model
{
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.Common.BaseModel")]
    public abstract class VrmEntityBase : BaseEntity<Guid>
    {
        #region MEMBERS
        #region NAME
        [DataMember]
        public string Name { get; set; }
        #endregion
        #endregion

        #region METHODS
        /// <summary>
        /// Walks the public properties of this object's runtime type and reads each one from obj by
        /// the same PropertyInfo. Every such property must be writable here and present on obj, or
        /// reflection throws. ID and Name are overwritten too.
        /// </summary>
        public void Copy<T>(T obj)
        {
            PropertyInfo[] properities = this.GetType().GetProperties();

            foreach (PropertyInfo p in properities)
            {
                p.SetValue(this, p.GetValue(obj, null), null);
            }
        }
        #endregion
    }
}
