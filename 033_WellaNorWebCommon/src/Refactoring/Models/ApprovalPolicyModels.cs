using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using WellaNor.ManagementModel;
using VrmApprovalConfiguration = WellaNor.VMPS.Model.VrmApprovalConfiguration;
using WellaNor.Web.Common.Refactoring.Models.Validation;

namespace WellaNor.Web.Common.Refactoring.Models
{
	/// <summary>
	/// Provides a model object for creating or updating an <see cref="ApprovalPolicy"/>.
	/// </summary>
	public class ApprovalPolicyInputModel : ValidatableObject<ApprovalPolicyInputModel>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ApprovalPolicyInputModel"/> class.
		/// </summary>
		public ApprovalPolicyInputModel()
		{
			// A new policy gets its identifier up front and an empty group list, so the view never
			// sees a null list.
			Id = Guid.NewGuid();
			ApprovalGroupIds = new List<Guid>();
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="ApprovalPolicyInputModel"/> class.
        /// </summary>
        /// <param name="policy">The data source from which the model will be initialized.</param>
        internal ApprovalPolicyInputModel(ApprovalPolicy policy)
        {
            Id = policy.PolicyId;
            Name = policy.PolicyName;
            Description = policy.PolicyDescription;
            GroupAdminApproval = policy.GroupAdminApproval.GetValueOrDefault();
            // The group list is read from the policy's XML configuration, not from a navigation
            // property.
            ApprovalGroupIds = GetApprovalGroupIds(policy);
        }

        /// <summary>
        /// Gets or sets the unique identifier.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether approval should route to group admins.
		/// </summary>
		public bool GroupAdminApproval { get; set; }

		/// <summary>
		/// Gets or sets the list of groups that will be used for policy approval.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
		public IList<Guid> ApprovalGroupIds { get; set; }

        /// <summary>
        /// Deserializes the policy XML and returns its approval group identifiers, or an empty list
        /// when the configuration names no groups.
        /// </summary>
        private static IList<Guid> GetApprovalGroupIds(ApprovalPolicy policy)
        {
            var serializedConfiguration = policy.XmlConfiguration;
            var serializer = new XmlSerializer(typeof(VrmApprovalConfiguration));

            var vrmApprovalConfiguration = new VrmApprovalConfiguration();

            using (var stringReader = new StringReader(serializedConfiguration))
            using (var xmlReader = XmlReader.Create(stringReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                // The as cast gives null when the XML holds another root type, and the VrmGroup
                // check below then throws NullReferenceException.
                vrmApprovalConfiguration = serializer
                    .Deserialize(xmlReader) as VrmApprovalConfiguration;
            }

            if (vrmApprovalConfiguration.VrmGroup == null)
            {
                return new List<Guid>();
            }

            // ToList copies the groups, so edits to the model do not change the deserialized
            // configuration.
            return vrmApprovalConfiguration
                .VrmGroup
                .ToList();
        }
	}

	/// <summary>
	/// Provides a model object for view and display scenarios for an <see cref="ApprovalPolicy"/>.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are grouped by model type")]
	public class ApprovalPolicyViewModel : ApprovalPolicyInputModel
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="ApprovalPolicyViewModel"/> class.
        /// </summary>
        public ApprovalPolicyViewModel() {}

        /// <summary>
        /// Initializes a new instance of the <see cref="ApprovalPolicyViewModel"/> class.
        /// </summary>
        /// <param name="policy">The data source from which the model will be initialized.</param>
        internal ApprovalPolicyViewModel(ApprovalPolicy policy)
            : base(policy) {}
	}
}
