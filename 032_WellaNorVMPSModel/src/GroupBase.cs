/*
 * Data-contract types for groups, approval groups, group-to-role maps, roles and a membership
 * summary. Each type carries both DataContract and Serializable, so it can travel through the data
 * contract serializer and through binary serialization. GroupBase exposes the inherited ID as
 * GroupID, and GroupWithSecurity adds security entries and member lists. Group and ApprovalGroup
 * each add a property list, and Group keeps its prefix object in step with the prefix ID and name
 * fields. GroupMembership bundles role maps, roles and templates with a machine count.
 */
namespace WellaNor.VMPS.Model
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public class GroupBase : VrmEntityWithDescription
    {
        [DataMember]
        public Guid GroupID { get { return ID; } set { base.ID = value; } }
        [DataMember]
        public string AdministratorEmail { get; set; }
        [DataMember]
        public bool IsTestGroup { get; set; }

        public GroupBase() { }
        public GroupBase(GroupBase group) { Copy(group); }
    }

    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class GroupWithSecurity : GroupBase
    {
        [DataMember]
        public List<GroupSecurity> SecurityInfo { get { return _securityInfo; } set { _securityInfo = value; } }
        [DataMember]
        public List<string> MemberList { get; set; }
        [DataMember]
        public string Members { get; set; }

        #region Private Fields
        private List<GroupSecurity> _securityInfo = new List<GroupSecurity>();
        #endregion
    }

    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class Group : GroupWithSecurity, IHasProperties
    {
        [DataMember]
        public Guid HostNamePrefixID { get; set; }
        [DataMember]
        public string MachinePrefix { get; set; }
        [DataMember]
        public string AdContainer { get; set; }
        [DataMember]
        public HostNamePrefix Prefix
        {
            get
            {
                return prefix;
            }
            set
            {
                // A non-null prefix copies its ID into HostNamePrefixID and its MachinePrefix into
                // MachinePrefix, while null leaves both fields as they were, so they can still
                // describe the earlier prefix.
                prefix = value;
                if (value != null)
                {
                    HostNamePrefixID = prefix.ID;
                    MachinePrefix = value.MachinePrefix;
                }
            }
        }
    	[DataMember]
    	public PropertyList Properties
    	{
    		get { return properties; }
    		set { properties = value; }
    	}

    	public override string ToString()
        {
            // A null argument such as Prefix formats as an empty string here, and a non-null
            // Prefix is printed through its own ToString.
            return string.Format("{0}\r\n\tGroupID: {1} HostNamePrefixID: {2} MachinePrefix: {3} Prefix: {4} AdContainer: {5}", base.ToString(), GroupID, HostNamePrefixID, MachinePrefix, Prefix, AdContainer);
        }

    	public void AddProperty(NameValue property)
    	{
			// This stores through the PropertyList indexer keyed by the NameValue itself, unlike
			// ApprovalGroup, which calls Add, so what happens to a property that is already
			// present depends on that indexer.
			properties[property] = property;
    	}

        #region Private
        private HostNamePrefix prefix;
	    private PropertyList properties = new PropertyList();
		#endregion

    }

    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class ApprovalGroup : GroupWithSecurity, IHasProperties
    {
        /// <summary>
        /// As a static readonly field it is not part of the data contract and is the same for every
        /// instance.
        /// </summary>
        public static readonly Guid OwnerGroupGuid = new Guid("D80DA1FD-7157-4166-95DE-2F7F43D651FE");

        [DataMember]
        public bool IsReadOnly { get; set; }
        [DataMember]
        public bool IsSingleUse { get; set; }
        [DataMember]
        public bool IsInsertionPoint { get; set; }
        [DataMember]
        public PropertyList Properties
        {
            get { return properties; }
            set { properties = value; }
        }

        public void AddProperty(NameValue property)
        {
            // This goes through the Properties getter, so the property lands in whichever list was
            // last assigned.
            Properties.Add(property);
        }

        #region Private
        private PropertyList properties = new PropertyList();
        #endregion
    }

    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public class GroupRoleMap
    {
        [DataMember]
        public string GroupName { get; set; }
        [DataMember]
        public Guid GroupID { get; set; }
        [DataMember]
        public string Role { get; set; }
    }

    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public class VMPSRole
    {
        [DataMember]
        public string Role { get; set; }
        [DataMember]
        public string Description { get; set; }
        /// <summary>
        /// A description of "Admins [EAROLE]" gives false, "Operators" gives true, and a null
        /// description gives false.
        /// </summary>
        public bool IsGenericGroup { get { return Description != null && !Description.EndsWith(EnterpriseAdminRoleDescriptionSuffix); } }
        public static readonly string EnterpriseAdminRoleDescriptionSuffix = " [EAROLE]";
    }

    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public class GroupMembership
    {
        [DataMember]
        public List<GroupRoleMap> Groups { get; set; }
        [DataMember]
        public List<VMPSRole> Roles { get; set; }
        [DataMember]
        public List<VirtualMachineTemplate> Templates { get; set; }
        [DataMember]
        public int VirtualMachineCount { get; set; }

    }
}
