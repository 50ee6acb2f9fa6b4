namespace WellaNor.Web.Common.Models
{
    using System.Linq;
    using WellaNor.ManagementModel;
    using WellaNor.Web.Common.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using WellaNor.Common.Enums;

    /// <summary>
    /// This is the base class for a series of webpages that create different virtual machine templates
    /// </summary>
    public abstract class BaseTemplate
    {
        /// <summary>
        /// The no approval needed policy.
        /// </summary>
        private static ApprovalPolicy approvalPolicyNone = new ApprovalPolicy
        {
            PolicyId = Guid.Empty,
            PolicyName = "No Approval"
        };

        /// <summary>
        /// The default group manager approval policy.
        /// </summary>
        private static ApprovalPolicy approvalPolicyDefaultGroup = new ApprovalPolicy
        {
            PolicyId = VirtualMachineTemplate.ApprovalProfileGroupAdminValuePropertyValue,
            PolicyName = "Default Approval (Group Manager)"
        };

        /// <summary>
        /// Gets the no approval needed policy.
        /// </summary>
        public static ApprovalPolicy NoApprovalPolicy
        {
            get { return approvalPolicyNone; }
        }

        /// <summary>
        /// Gets the default group manager approval policy.
        /// </summary>
        public static ApprovalPolicy DefaultGroupApprovalPolicy
        {
            get { return approvalPolicyDefaultGroup; }
        }

        /// <summary>
        /// Initializes a new instance of the BaseTemplate class.
        /// A constructor is defined here so it can be chained to by derived constructors.  This constructor is
        /// necessary so the base class can test if MachineTemplate is null and create a new MachineTemplate object.
        /// It is likely that we will always want to create an object of object of an inherited class directly from
        /// and already instantiated MachineTemplate object.  If we had the inherited classes create the
        /// MachineTemplate, there is no way to then call the base constructor and pass in the MachineTemplate.
        /// If the base class needs to do anything with the MachineTemplate such as creating a new one, a 
        /// constructor in the base class is necessary.
        /// </summary>
        protected BaseTemplate()
            : this(null)
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the BaseTemplate class.
        /// All inherited constructors end up calling this one.  That way all MachineTemplate instantiation happens
        /// in a single place.
        /// </summary>
        protected BaseTemplate(VirtualMachineTemplate machineTemplate)
        {
            // A null argument always yields a fresh VirtualMachineTemplate, so derived classes and
            // SetPropertyValue can rely on MachineTemplate being set after construction unless a
            // caller later assigns null.
            if (machineTemplate == null)
            {
                this.MachineTemplate = new VirtualMachineTemplate();
            }
            else
            {
                this.MachineTemplate = machineTemplate;
            }
        }


        // Convenience properties that map directly to the underlying MachineTemplate Properties
        public VirtualMachineTemplate MachineTemplate { get; set; }

        public MachineType MachineType
        {
            // Physical is reported when there is no template, so a missing template is
            // indistinguishable from a physical one.
            get { return this.MachineTemplate == null ? MachineType.Physical : (MachineType)this.MachineTemplate.MachineType; }
            // The enum is stored as a byte; values above 255 would be truncated by the cast.
            set { if (this.MachineTemplate != null) { this.MachineTemplate.MachineType = (byte) value; } }
        }

        public ApprovalPolicy ApprovalPolicy
        {
            get
            {
                // An explicit policy object on the template wins; otherwise the two built-in
                // policies are recognised only by the exact stored names, and any other stored
                // text gives null.
                if (this.MachineTemplate != null)
                {
                    if (this.MachineTemplate.ApprovalPolicy != null)
                    {
                        return this.MachineTemplate.ApprovalPolicy;
                    }

                    string propertyValue = this.GetPropertyValue("__approvalprofile");
                    // These strings must match the PolicyName values of the static policies and
                    // the values written by the setter, or a saved choice will not read back.
                    if (propertyValue == "No Approval")
                    {
                        return approvalPolicyNone;
                    }

                    if (propertyValue == "Default Approval (Group Manager)")
                    {
                        return approvalPolicyDefaultGroup;
                    }
                }

                return null;
            }

            set
            {
                if (this.MachineTemplate != null)
                {
                    // Null clears both the policy object and the stored name, so the getter
                    // returns null afterwards.
                    if (value == null)
                    {
                        this.MachineTemplate.ApprovalPolicy = null;
                        this.SetPropertyValue("__approvalprofile", null);
                    }
                    else if (value.PolicyId == approvalPolicyNone.PolicyId)
                    {
                        this.MachineTemplate.ApprovalPolicy = null;
                        this.SetPropertyValue("__approvalprofile", "No Approval");
                    }
                    else if (value.PolicyId == approvalPolicyDefaultGroup.PolicyId)
                    {
                        this.MachineTemplate.ApprovalPolicy = null;
                        this.SetPropertyValue("__approvalprofile", "Default Approval (Group Manager)");
                    }
                    else
                    {
                        // A custom policy leaves any previously stored built-in name in place; the
                        // getter still returns the custom policy because the object is checked
                        // first.
                        this.MachineTemplate.ApprovalPolicy = value;
                    }
                }
            }
        }

        public string PlatformType
        {
            // Unlike the other members this dereferences MachineTemplate without a null check.
            get { return this.MachineTemplate.InterfaceTypeId; }
        }

        public int? CpuApproval
        {
            get
            {
                // Threshold properties store the number as text; a missing property reads as null,
                // meaning no threshold. Example: setting 4 stores "4".
                string propertyValue = this.GetPropertyValue("__approval_cpu");
                if (propertyValue == null)
                {
                    return null;
                }

                return propertyValue.ToInt();
            }

            set
            {
                // Formatted with the current culture, so the matching parse must use a compatible
                // culture for values with group separators.
                var propertyValue = value == null ? null : ((int)value).ToString(CultureInfo.CurrentCulture);
                this.SetPropertyValue("__approval_cpu", propertyValue);
            }
        }

        public int? MemoryApproval
        {
            get
            {
                string propertyValue = this.GetPropertyValue("__approval_memory");
                if (propertyValue == null)
                {
                    return null;
                }

                return propertyValue.ToInt();
            }

            set
            {
                var propertyValue = value == null ? null : ((int)value).ToString(CultureInfo.CurrentCulture);
                this.SetPropertyValue("__approval_memory", propertyValue);
            }
        }

        public int? DiskSizeApproval
        {
            get
            {
                string propertyValue = this.GetPropertyValue("__approval_disksize");
                if (propertyValue == null)
                {
                    return null;
                }

                return propertyValue.ToInt();
            }

            set
            {
                var propertyValue = value == null ? null : ((int)value).ToString(CultureInfo.CurrentCulture);
                this.SetPropertyValue("__approval_disksize", propertyValue);
            }
        }

        public int? LeaseDaysApproval
        {
            get
            {
                string propertyValue = this.GetPropertyValue("__approval_leasedays");
                if (propertyValue == null)
                {
                    return null;
                }

                return propertyValue.ToInt();
            }

            set
            {
                var propertyValue = value == null ? null : ((int)value).ToString(CultureInfo.CurrentCulture);
                this.SetPropertyValue("__approval_leasedays", propertyValue);
            }
        }

        public bool DisplayLocation
        {
            get
            {
                // Missing or unparsable text reads as false; the setter writes bool.ToString, i.e.
                // "True" or "False".
                string displayLocationPropertyValue = this.GetPropertyValue("__displayLocationToUser");
                bool result;
                // parse is true when parsing failed, so the result is used only on success.
                var parse = !bool.TryParse(displayLocationPropertyValue, out result);
                return parse ? false : result;
            }

            set
            {
                this.SetPropertyValue("__displayLocationToUser", value.ToString());
            }
        }

        public IEnumerable<string> Users { get; set; }
        
        public bool UpdateExistingMachines { get; set; }

        // This security choice does not support the inheritance mechanism
        public bool CanDestroy
        {
            get
            {
                // Menu permissions default to false when the property has never been written,
                // which is why each template must have them set explicitly.
                string propertyValue = this.GetPropertyValue("__menusecurity_destroy");
                return propertyValue == null ? false : propertyValue.ToBoolean();
            }

            set
            {
                this.SetPropertyValue("__menusecurity_destroy", ToPropertyValue(value));
            }
        }

        // This security choice does not support the inheritance mechanism
        public bool CanPowerOff
        {
            get
            {
                string propertyValue = this.GetPropertyValue("__menusecurity_turnoff");
                return propertyValue == null ? false : propertyValue.ToBoolean();
            }

            set
            {
                this.SetPropertyValue("__menusecurity_turnoff", ToPropertyValue(value));
            }
        }

        // This security choice does not support the inheritance mechanism
        public bool CanPowerOn
        {
            get
            {
                string propertyValue = this.GetPropertyValue("__menusecurity_turnon");
                return propertyValue == null ? false : propertyValue.ToBoolean();
            }

            set
            {
                this.SetPropertyValue("__menusecurity_turnon", ToPropertyValue(value));
            }
        }

        // This security choice does not support the inheritance mechanism
        public bool CanReprovision
        {
            get
            {
                string propertyValue = this.GetPropertyValue("__menusecurity_reprovision");
                return propertyValue == null ? false : propertyValue.ToBoolean();
            }

            set
            {
                this.SetPropertyValue("__menusecurity_reprovision", ToPropertyValue(value));
            }
        }

        // This security choice does not support the inheritance mechanism
        public bool CanExpire
        {
            get
            {
                string propertyValue = this.GetPropertyValue("__menusecurity_expire");
                return propertyValue == null ? false : propertyValue.ToBoolean();
            }

            set
            {
                this.SetPropertyValue("__menusecurity_expire", ToPropertyValue(value));
            }
        }

        // This security choice does not support the inheritance mechanism
        public bool CanManageSnapshot
        {
            get
            {
                string propertyValue = this.GetPropertyValue("__menusecurity_snapshotmanagement");
                return propertyValue == null ? false : propertyValue.ToBoolean();
            }

            set
            {
                this.SetPropertyValue("__menusecurity_snapshotmanagement", ToPropertyValue(value));
            }
        }

        // This security choice does not support the inheritance mechanism
        public bool CanConnect
        {
            get
            {
                string propertyValue = this.GetPropertyValue("__menusecurity_connect");
                return propertyValue == null ? false : propertyValue.ToBoolean();
            }

            set
            {
                this.SetPropertyValue("__menusecurity_connect", ToPropertyValue(value));
            }
        }

        // This security choice does not support the inheritance mechanism
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Vdi")]
        public bool CanConnectViaVdi
        {
            get
            {
                string propertyValue = this.GetPropertyValue("__menusecurity_connectVdi");
                return propertyValue == null ? false : propertyValue.ToBoolean();
            }

            set
            {
                this.SetPropertyValue("__menusecurity_connectVdi", ToPropertyValue(value));
            }
        }


        /// <summary>
        /// Returns a bool value as a string which conforms to the value that the InfoCenter uses for it's properties.
        /// Note that this does not currently follow the entity inheritance model for properties, which means we must
        /// set this on each template that is created so that it has a property value, and does not rely on someone
        /// else creating it.
        /// </summary>
        protected static string ToPropertyValue(bool value)
        {
            // Produces "true" or "false" in lower case; these are the forms the menu permission
            // getters read back via ToBoolean.
            return value.ToString(CultureInfo.CurrentCulture).ToLower(CultureInfo.CurrentCulture);
        }

        protected bool HasPropertyValue(string propertyName)
        {
            // Property names are compared ignoring case here and in the other lookups, so
            // "__Approval_CPU" and "__approval_cpu" are the same property.
            return this.MachineTemplate != null && this.MachineTemplate.VirtualMachineTemplateProperties != null
                && this.MachineTemplate.VirtualMachineTemplateProperties.Any(p => string.Equals(p.PropertyName, propertyName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Removes an existing, if present, VirtualMachineTemplateProperty from the Collection.
        /// </summary>
        protected void RemoveProperty(string propertyName)
        {
            if (this.MachineTemplate != null && this.MachineTemplate.VirtualMachineTemplateProperties != null)
            {
                // Only the first match is removed; if duplicates differing only by case exist,
                // later ones remain.
                VirtualMachineTemplateProperty property = this.MachineTemplate.VirtualMachineTemplateProperties.FirstOrDefault(p => string.Equals(p.PropertyName, propertyName, StringComparison.OrdinalIgnoreCase));
                if (property != null)
                {
                    this.MachineTemplate.VirtualMachineTemplateProperties.Remove(property);
                }
            }
        }

        /// <summary>
        /// If the requested VirtualMachineTemplateProperty exists, the Property Value is returned.  Othewise null is returned
        /// </summary>
        protected string GetPropertyValue(string propertyName)
        {
            if (this.MachineTemplate != null)
            {
                // Returns null for a missing template, a missing collection or a missing property,
                // so callers cannot tell these apart from a property whose value is null.
                Collection<VirtualMachineTemplateProperty> properties = this.MachineTemplate.VirtualMachineTemplateProperties;
                if (properties != null)
                {
                    VirtualMachineTemplateProperty property = properties.FirstOrDefault(p => string.Equals(p.PropertyName, propertyName, StringComparison.OrdinalIgnoreCase));
                    if (property != null)
                    {
                        return property.PropertyValue;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Overload of the SetPropertyValue.  Defaults the isHidden property to be true.
        /// </summary>
        protected void SetPropertyValue(string propertyName, string propertyValue)
        {
            // Properties written through this overload are hidden by default.
            SetPropertyValue(propertyName, propertyValue, true);
        }

        /// <summary>
        /// Sets the provided propertyName and corresponding propertyValue on the inherited VirtualMachineTemplateProperty.  If no
        /// item exists in the Collection with the propertyName, than one is added.
        /// </summary>
        protected void SetPropertyValue(string propertyName, string propertyValue, bool isHidden)
        {
            // Requires MachineTemplate to be non-null; the collection is created on first write.
            Collection<VirtualMachineTemplateProperty> properties = this.MachineTemplate.VirtualMachineTemplateProperties;
            if (properties == null)
            {
                properties = new Collection<VirtualMachineTemplateProperty>();
                this.MachineTemplate.VirtualMachineTemplateProperties = properties;
            }

            VirtualMachineTemplateProperty property = properties.FirstOrDefault(p => string.Equals(p.PropertyName, propertyName, StringComparison.OrdinalIgnoreCase));
            // isHidden applies only when the property is created; updating an existing property
            // keeps its current IsHidden flag.
            if (property == null)
            {
                property = new VirtualMachineTemplateProperty();
                property.PropertyName = propertyName;
                property.IsHidden = isHidden;
                properties.Add(property);
            }

            // A null value keeps the property in the collection with a null value rather than
            // removing it.
            property.PropertyValue = propertyValue;
        }
    }
}
