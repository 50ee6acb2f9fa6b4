/*
 * Group and property-catalog contracts. An enterprise admin group names its hosts in two forms: a
 * semicolon-joined string (Hosts) and, in the Ex class, a list (HostNames). The overridden Hosts
 * parses into and formats from that same list. The property classes describe typed catalog entries
 * grouped in a tree, with optional value lists. PropertySet stores a named XML blob.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using WellaNor.Common;
using WellaNor.Common.Enums;

namespace WellaNor.VMPS.Model {
    [Serializable()]
    [DataContract(Namespace="http://WellaNor.VMPS.Model")]
    public class GenericGroup : VrmEntityWithDescription
    {
        [DataMember]
        public GroupSecurity SecurityInfo { get; set; }
    }

    [Serializable()]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class EnterpriseAdminGroup : GenericGroup
    {
        /// <summary>
        /// Alias of ID, with no data member of its own.
        /// </summary>
        public Guid EnterpriseAdminID { get { return ID; } set { ID = value; } }

        /// <summary>
        /// Used by the core code
        /// </summary>
        [DataMember]
        public virtual string Hosts { get; set; }

        /// <summary>
        /// Used by the core code
        /// </summary>
        [DataMember]
        public List<Host> ManagedHosts { get; set; }
    }

    [Serializable()]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class EnterpriseAdminGroupEx : EnterpriseAdminGroup
    {
        #region overrides
        
        /// <summary>
        /// Used by the database storage code
        /// </summary>
        [DataMember]
        public List<string> HostNames
        {
            // Returns the same list that Hosts formats and parses, so edits here show up in Hosts.
            get
            {
                return hostNames;
            }
            set
            {
                hostNames = value;
            }
        }

        /// <summary>
        /// The serializer skips this initializer, so after deserialization the list exists only if
        /// HostNames or Hosts was in the message.
        /// </summary>
        List<string> hostNames = new List<string>();

        [DataMember]
        public List<string> Users { get; set; }
        
        /// <summary>
        /// The character used to split Hosts when it is set.
        /// </summary>
        public static char ENTADMIN_GROUPNAME_SEP = ';';

        /// <summary>
        /// Overrides the base string so it is derived from hostNames instead of stored.
        /// </summary>
        public override string Hosts
        {
            get
            {
                string newHostString = string.Empty;
                // Every name gets a trailing ';', so ["a","b"] gives "a;b;" and an empty list
                // gives "".
                hostNames.ForEach(s => newHostString += s + ";");

                return newHostString;
            }
            set
            {
                // The list may be missing after deserialization, so it is created before clearing.
                if (hostNames == null)
                {
                    hostNames = new List<string>();
                }
                hostNames.Clear();
                // Null or empty input just leaves the list empty.
                if (!string.IsNullOrEmpty(value))
                {
                    var strs = value.Split(ENTADMIN_GROUPNAME_SEP);
                    foreach (string str in strs)
                    {
                        // Empty pieces are dropped, so "a;;b;" gives ["a","b"]. Duplicates are
                        // kept, so "a;a" gives two entries.
                        if (!String.IsNullOrEmpty(str))
                        {
                            HostNames.Add(str);
                        }                        
                    }
                }
            }
        }

        #endregion
        #region create/update methods on object

        /// <summary>
        /// Adds a name only if it is not already present, using ordinal string equality, so "Host1"
        /// and "host1" are both kept. It needs the list to exist.
        /// </summary>
        public void AddHostName(string hostName)
        {
            if (hostNames.Contains(hostName) == false)
            {
                hostNames.Add(hostName);
            }
        }

        #endregion
    }

    [Serializable()]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class EnterpriseAdminGroupFull : EnterpriseAdminGroupEx
    {
        /// <summary>
        /// The resolved Host objects, next to the name-based HostNames.
        /// </summary>
        [DataMember]
        public List<Host> HostObjs { get; set; }
    }


    [Serializable()]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class PropertyListItem : VrmEntity
    {
        /// <summary>
        /// A single allowed value in a PropertyValueList.
        /// </summary>
        [DataMember]
        public string Value { get; set; }
    }

    [Serializable()]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class PropertyValueList : VrmEntity
    {
        [DataMember]
        public List<PropertyListItem> Items { get; set; }
    }

    [Serializable()]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class PropertyCatalog : VrmEntity
    {
        /// <summary>
        /// DataType describes the kind of value, and ValueList, when set, gives the allowed
        /// choices.
        /// </summary>
        [DataMember]
        public PropertyDataType DataType { get; set; }

        [DataMember]
        public PropertyGroup Group { get; set; }

        [DataMember]
        public PropertyValueList ValueList { get; set; }
    }

    [Serializable()]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class PropertyGroup : VrmEntity
    {
        /// <summary>
        /// A self-reference builds a tree of groups. Together with PropertyCatalog.Group, this
        /// forms back-references between groups and their catalogs.
        /// </summary>
        [DataMember]
        public PropertyGroup Parent { get; set; }

        [DataMember]
        public List<PropertyCatalog> Catalogs { get; set; }
    }

    /// <summary>
    /// Derives from VrmEntityBase instead of VrmEntity, and declares its own SetName and
    /// Description.
    /// </summary>
    [Serializable()]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class PropertySet : VrmEntityBase
    {
        /// <summary>
        /// Alias of ID, not serialized under this name.
        /// </summary>
        public Guid PropertySetID { get { return ID; } set { ID = value; } }

        [DataMember]
        public string SetName { get; set; }
        [DataMember]
        public string Description { get; set; }
        /// <summary>
        /// XML content kept as a string and not parsed here.
        /// </summary>
        [DataMember]
        public string Xml { get; set; }
        [DataMember]
        public Boolean IsEnabled { get; set; }
        /// <summary>
        /// Nothing here enforces that only one set is the default.
        /// </summary>
        [DataMember]
        public Boolean IsDefault { get; set; }
    }

}
