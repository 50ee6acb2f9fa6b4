using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using WellaNor.VMPS.Model;
using WellaNor.Common.Enums;
using System.Linq;

namespace WellaNor.VMPS.Model
{
    /// <summary>
    /// Template with visible and hidden property lists, build profiles and linked approval and
    /// reservation policy objects. The policy objects and the build profile list are not data
    /// members.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class VirtualMachineTemplateEx : VirtualMachineTemplate, IHasProperties
    {
        /// <summary>
        /// Keys for entries in HiddenProperties. Each is a plain name with a double underscore
        /// prefix, never display text, so renaming one orphans values already stored under it.
        /// </summary>
        public static readonly string HiddenProperty_Security_Destroy = "__menusecurity_destroy";
        public static readonly string HiddenProperty_Security_TurnOff = "__menusecurity_turnoff";
        public static readonly string HiddenProperty_Security_TurnOn = "__menusecurity_turnon";

        public static readonly string HiddenProperty_Security_Reprovision = "__menusecurity_reprovision";
        public static readonly string HiddenProperty_Security_Expire = "__menusecurity_expire";
        
        /// <summary>
        /// Hidden property used by WebUI to list available approval out-profiles. 
        /// </summary>
        public static readonly string HiddenProperty_ApprovalProfile = "__approvalprofile"; // do not include localization in property name!!!

        /// <summary>
        /// Display texts for the approval choices. The group manager text pairs with the fixed Guid
        /// below, so change the two together.
        /// </summary>
        public static readonly string ApprovalProfile_GroupAdminText = "Default Approval (Group Manager)";
        public static readonly string ApprovalProfile_NoApprovalText = "No Approval";
        public static readonly Guid ApprovalProfile_GroupAdminValue = new Guid("E7C986BE-DE06-4b9f-AF18-C195FB769674");

        public static readonly string HiddenProperty_ApprovalPolicyCpu = "__approval_cpu";
        public static readonly string HiddenProperty_ApprovalPolicyMemory = "__approval_memory";
        public static readonly string HiddenProperty_ApprovalPolicyDiskSize = "__approval_disksize";

        public static readonly string HiddenProperty_ApprovalPolicyLeaseDays = "__approval_leasedays";

         /// <summary>
        /// Hidden property used to store list of StorageLocation objects in format displayLocation|internalLocation for user displaying
        /// </summary>
        public static readonly string HiddenProperty_DisplayLocation = "__displayLocationToUser"; // do not include localization in property name!!!

        /// <summary>
        /// Hidden property used to store list of BuildProfile objects in order that they should be created and/or displayed
        /// </summary>
        public static readonly string HiddenProperty_BuildProfileOrder = "__buildprofile_order"; 

        public static readonly string HiddenProperty_MaxPolicyEbsSize = "__max_ebssize";
        public static readonly string HiddenProperty_ApprovalPolicyEbsSize = "__approval_ebssize";

           
        #region Simple Properties
        /// <summary>
        /// This is the cost for the machine. The lease cost for the machine is computed by multiplying the machine's cost
        /// with the machine's lease days.
        /// </summary>
        [DataMember]
        public string LeaseCostFormatted
        {
            get
            {
                // Recomputed on every read from Cost and LeaseDays, rounded to two decimals with
                // the current culture's separator. Example: Cost 1.5 and LeaseDays 30 give 45.00.
                return string.Format("{0:0.00}", this.Cost * this.LeaseDays);
            }
            // The setter is empty so the member can be serialized in both directions. A received
            // value is discarded.
            set
            {
            }
        }
        #endregion Simple Properties

        #region property property
        PropertyList properties = new PropertyList();

        [DataMember]
        public PropertyList Properties
        {
            get { return this.properties; }
            set { this.properties = value; }
        }

        public void AddProperty(NameValue property)
        {
            this.properties.Add(property);
        }

        #endregion property property

        #region hidden property property
        PropertyList hiddenproperties = new PropertyList();

        /// <summary>
        /// Properties that are required by an action, but not be displayed to the user
        /// </summary>
        [DataMember]
        public PropertyList HiddenProperties
        {
            get { return this.hiddenproperties; }
            set { this.hiddenproperties = value; }
        }
        #endregion hidden property property

        #region build profiles

        private List<GlobalProfileEx> buildProfiles = new List<GlobalProfileEx>();

        /// <summary>
        /// The setter copies entries from the given list instead of keeping it, so later changes to
        /// that list do not reach this template. A null list throws.
        /// </summary>
        public List<GlobalProfileEx> BuildProfiles
        {
            get { return this.buildProfiles; }
            set 
            {
                this.buildProfiles.Clear();
                foreach (GlobalProfileEx gp in value)
                {
                    AddBuildProfile(gp);
                }
            }
        }

        public void AddBuildProfile(GlobalProfileEx globalProfile)
        {
            if (globalProfile == null)
            {
                return;
            }
            // Exact type match. Null and instances of subclasses of GlobalProfileEx are skipped
            // without notice.
            if (globalProfile.GetType() == typeof(GlobalProfileEx))
            {
                this.buildProfiles.Add(globalProfile);
            }
        }

        #region build profile merged property
        /// <summary>
        /// Starts null and is never filled here, so callers must assign it before reading.
        /// </summary>
        PropertyList buildProfileProperties = null;

        /// <summary>
        /// This is the intersection of the properties of the in-profiles of this a build profile (i.e. of this VM template) and
        /// the properties of the global build profile.
        /// </summary>
        public PropertyList ReconciledBuildProfileProperties
        {
            get { return this.buildProfileProperties; }
            set { this.buildProfileProperties = value; }
        }
        #endregion build profile merged property

        #endregion build profiles

        #region parent

        /// <summary>
        /// Build profiles are implemented by applying the overriding algorithm.
        /// If we like to think of a VM Template as a class and a build profile as an instance,
        /// the parent of a build profile is the VM Template that it was derived from.
        /// </summary>
        [DataMember]
        public VirtualMachineTemplate Parent { get; set; }
        #endregion parent

        #region approval policy resource
        private ApprovalPolicy approvalPolicy = null;

        /// <summary>
        /// Setting null clears the object but leaves ApprovalPolicyId at its previous value.
        /// </summary>
        public ApprovalPolicy ApprovalPolicy
        {
            set
            {
                this.approvalPolicy = value;
                if (value != null)
                {
                    // this will keep the two in sync
                    this.ApprovalPolicyId = value.ID;
                }
            }
            get
            {
                return this.approvalPolicy;
            }
        }
        #endregion approval policy resource

        #region hierarchical properties

        /// <summary>
        /// Returns the property goes down the containment chain: group, VM Template, global build profiles
        /// </summary>
        public string GetPropertyHierarchically(string propertyName, Group group)
        {
            // A null group skips the first level. The first non-empty value wins, so an empty
            // string counts as unset at every level. Build profiles are searched in list order. If
            // nothing is found, the result may be null or empty.
            string val = null;
            if (group != null)
            {
                val = group.Properties[propertyName];
            }
            if (string.IsNullOrEmpty(val))
            {
                val = this.Properties[propertyName];
                if (string.IsNullOrEmpty(val) && this.BuildProfiles != null)
                {
                    // traverse the in-build profiles for VM template
                    foreach (GlobalProfileEx gp in this.buildProfiles)
                    {
                        val = gp.Properties[propertyName];
                        if (!string.IsNullOrEmpty(val))
                        {
                            break;
                        }
                    }
                }
            }

            return val;
        }
        #endregion hierarchical properties

        // Can't use a cache because there are population depencencies on this resource
        // that would need to be handled.
        private HostReservationPolicy hostReservationPolicy = null;

        public HostReservationPolicy HostReservationPolicy
        {
            // Setting null clears the object but leaves ReservationPolicyID at its previous value.
            set
            {
                this.hostReservationPolicy = value;
                if (this.hostReservationPolicy != null)
                {
                    // this will keep the two in sync
                    this.ReservationPolicyID = value.ID;
                }
            }
            get
            {
                return this.hostReservationPolicy;
            }
        }

    }
}
