/*
 * Models an Amazon cloud virtual machine template on top of the shared VirtualMachineTemplate kept
 * by BaseTemplate. Construction marks the machine type as Cloud and attaches a fresh, empty
 * AmazonVirtualMachineTemplate, which holds the image, key pair selection and instance types. A
 * caller wrapping an existing template must replace AmazonTemplate to see that template's stored
 * Amazon settings. The EBS maximum is kept elsewhere, as a named string property inside the
 * machine template's property collection, and is read and written through the base class helpers.
 */
namespace WellaNor.Web.Common.Models
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using WellaNor.AmazonWSModel;
    using WellaNor.ManagementModel;
    using WellaNor.Web.Common.Utilities;

    public class AmazonCloudTemplate : BaseTemplate
    {
        /// <summary>
        /// Initializes a new instance of the AmazonCloudTemplate class.
        /// This will create a new MachineTemplate object.
        /// </summary>
        public AmazonCloudTemplate()
            : this((VirtualMachineTemplate)null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the AmazonCloudTemplate class.
        /// The specified MachineTemplate will be used.
        /// </summary>
        public AmazonCloudTemplate(VirtualMachineTemplate machineTemplate)
            : base(machineTemplate)
        {
            // Runs after the base constructor has made MachineTemplate non-null, so this write
            // always reaches the template.
            this.MachineType = WellaNor.Common.Enums.MachineType.Cloud;
            this.AmazonTemplate = new AmazonVirtualMachineTemplate();
        }


        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Ebs")]
        public int? EbsSizeMax
        {
            get
            {
                // The lookup by name ignores case. A missing property gives null, while a property
                // that is present has its text handed to ToInt.
                string ebsSizeMaxString = this.GetPropertyValue("__max_ebssize");
                if (ebsSizeMaxString == null)
                {
                    return null;
                }
                return ebsSizeMaxString.ToInt();
            }

            set
            {
                var ebsSizeMaxString = value == null ? null : ((int)value).ToString(CultureInfo.CurrentCulture);
                // Setting null keeps the property entry but clears its value; if no entry exists
                // yet, a new one is created and marked hidden.
                this.SetPropertyValue("__max_ebssize", ebsSizeMaxString);
            }
        }

        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Ebs")]
        public int? EbsSizeMin { get; set; }

        // Mapping to the actual AmazonTemplate to separate out the logic here
        public AmazonVirtualMachineTemplate AmazonTemplate { get; set; }

        public Image AmazonImage
        {
            get { return this.AmazonTemplate == null ? null : this.AmazonTemplate.Image; }
            set { if (this.AmazonTemplate != null) { this.AmazonTemplate.Image = value; } }
        }

        public KeyPairSelection? AmazonKeyPairSelection
        {
            get 
            {
                string keyPairSelection = this.AmazonTemplate == null ? null : this.AmazonTemplate.KeyPairSelection;
                if (!string.IsNullOrEmpty(keyPairSelection))
                {
                    return keyPairSelection.ToEnum<KeyPairSelection>();
                }

                return null;
            }

            set 
            { 
                // Requires AmazonTemplate to be set, unlike the other setters, which check for
                // null first.
                this.AmazonTemplate.KeyPairSelection = value == null ? null : value.ToString();
            }
        }

        public IEnumerable<InstanceTypeView> AmazonInstanceTypes
        {
            get 
            {
                // Builds a new list of views on each read, so adding to or removing from the
                // returned list does not change the template.
                return this.AmazonTemplate == null ? 
                    null : 
                    this.AmazonTemplate.InstanceTypes.Select(i => new InstanceTypeView(i)).ToList();
            }

            set
            {
                if (this.AmazonTemplate != null)
                {
                    // The collection is cleared before value is enumerated, so value must not be a
                    // lazy query over this same collection. A null value simply leaves the
                    // collection empty.
                    this.AmazonTemplate.InstanceTypes.Clear();
                    if (value != null)
                    {
                        foreach (InstanceTypeView typeView in value)
                        {
                            InstanceType instanceType = typeView.InstanceType;
                            this.AmazonTemplate.InstanceTypes.Add(instanceType);
                        }
                    }
                }
            }
        }
    }
}
