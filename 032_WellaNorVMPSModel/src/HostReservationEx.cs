/*
 * Extends a host reservation with its related objects (host, group, resource pool, policy, storage
 * paths and NICs) and keeps the inherited ID and name fields in step with them. Setting Host,
 * Group, ResourcePool or HostReservationPolicy to a non-null value copies that object's ID, and
 * its name where there is one, into the base-class fields. Storage reservations get this
 * reservation's current ID when they are added or when the list is replaced, so ID must already be
 * set before paths are attached.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization; 

namespace WellaNor.VMPS.Model
{
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public class HostReservationEx : HostReservationInfo, IHasProperties
    {
        private List<HostNic> nics = new List<HostNic>();
        private List<StorageReservation> paths = new List<StorageReservation>();
        /// <summary>
        /// Starts as an empty list, and AddProperty relies on it not being null, so assigning null
        /// makes later adds throw.
        /// </summary>
        private PropertyList properties = new PropertyList();
        private ResourcePool pool;
        private HostBase host;
        private Group group;
        private HostReservationPolicy hostReservationPolicy;



        #region Properties

        [DataMember]
        public PropertyList Properties
        {
            get { return properties; }
            set { properties = value; }
        }

        public void AddProperty(NameValue property)
        {
            properties.Add(property);
        }

        [DataMember]
        public List<StorageReservation> StoragePaths
        {
            get { return paths; }
            set
            {
                paths = value;
                if (paths != null)
                {
                    // Replacing the list stamps each entry with the current ID. Entries put into
                    // the list directly afterwards are not stamped, and a null list is stored as
                    // it is.
                    foreach (StorageReservation currPath in paths)
                    {
                        currPath.HostReservationID = this.ID;
                    }
                }

            }
        }

        public void AddStorageReservation(StorageReservation sr)
        {
            sr.HostReservationID = this.ID;
            paths.Add(sr);
        }


        [DataMember]
        public string Path
        {
            // Alias of the inherited StoragePath, so reading or writing either name touches the
            // same value.
            get { return StoragePath; }
            set { StoragePath = value; }
        }


        [DataMember]
        public HostBase Host
        {
            get { return host; }
            set
            {
                if (value == null)
                {
                    host = null;
                    return;
                }
                // An object whose type is exactly HostBase is kept by reference. Any subclass is
                // passed to a new HostBase, so the stored object's runtime type is always exactly
                // HostBase.
                if (value.GetType() == typeof(HostBase))
                {
                    host = value;
                }
                else
                {
                    host = new HostBase(value);
                }

                if (value != null)
                {
                    this.HostID = host.ID;
                    this.HostName = host.Name;
                }
            }
        }

        
        [DataMember]
        public Group Group
        {
            get { return group; }
            set
            {
                group = value;
                // A null group clears the reference but leaves GroupID and GroupName at their last
                // values. ResourcePool and HostReservationPolicy behave the same way.
                if (value != null)
                {
                    this.GroupID = group.ID;
                    this.GroupName = group.Name;
                }
            }
        }


        [DataMember]
        public ResourcePool ResourcePool
        {
            get { return pool; }
            set
            {
                pool = value;
                if (pool != null)
                {
                    this.ResourcePoolID = pool.ID;
                    this.ResourcePoolName = pool.Name;
                }

            }
        }

        [DataMember]
        public List<HostNic> HostNics
        {
            get { return nics; }
            set { nics = value; }
        }

        public void AddHostNic(HostNic nic)
        {
            nics.Add(nic);
        }



        /// <summary>
        /// Not marked DataMember, so data-contract serialization skips this property.
        /// </summary>
        public HostReservationPolicy HostReservationPolicy
        {
            get { return hostReservationPolicy; }
            set
            {
                hostReservationPolicy = value;
                if (hostReservationPolicy != null)
                {
                    this.ReservationPolicyID = value.ID;
                }
            }
        }
        #endregion

    }
}
