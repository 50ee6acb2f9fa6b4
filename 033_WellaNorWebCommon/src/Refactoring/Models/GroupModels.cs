using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Refactoring.Models.Validation;

namespace WellaNor.Web.Common.Refactoring.Models
{
	/// <summary>
	/// Provides a model object for details and display within a list of <see cref="Group"/>.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are grouped by model type")]
	public class GroupViewModel : GroupInputModel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GroupViewModel"/> class.
		/// </summary>
		public GroupViewModel()
		{
		}
	}

	/// <summary>
	/// Provides a model object for creating or updating a <see cref="ProvisioningGroup"/>.
	/// </summary>
	public class ProvisioningGroupInputModel : GroupInputModel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ProvisioningGroupInputModel"/> class.
		/// </summary>
		public ProvisioningGroupInputModel()
		{
			// A new group starts with empty member lists so the view never sees null lists.
			Administrators = new List<string>();
			Support = new List<string>();
			Users = new List<string>();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ProvisioningGroupInputModel"/> class.
		/// </summary>
		/// <param name="group">The <see cref="ProvisioningGroup"/> on which to base the model.</param>
		/// <param name="administrators">The administrators for the group.</param>
		/// <param name="support">The support for the group.</param>
		/// <param name="users">The users for the group.</param>
		internal ProvisioningGroupInputModel(ProvisioningGroup group, IList<string> administrators, IList<string> support, IList<string> users)
		{
			Id = group.GroupID;
			Name = group.GroupName;
			Description = group.GroupDescription;
			ActiveDirectoryContainer = group.AdContainer;
			AdministratorEmail = group.AdministratorEmail;
			MachinePrefixId = group.HostNamePrefix == null ? (Guid?)null : group.HostNamePrefix.HostnamePrefixID;
			// The member lists are kept as passed in, not copied, so a null argument leaves that
			// list null on the model.
			Administrators = administrators;
			Support = support;
			Users = users;
            // ProvisioningGroupProperties is not null-checked here, unlike the endpoint
            // properties, so the group must come with its properties loaded.
            Properties = group.ProvisioningGroupProperties
				.Select(prop => new CustomPropertyInputModel(prop))
				.ToList();
		}

		/// <summary>
		/// Gets or sets the active directory container in which to build the machines.
		/// </summary>
		public string ActiveDirectoryContainer { get; set; }

		/// <summary>
		/// Gets or sets the administrator email.
		/// </summary>
		public string AdministratorEmail { get; set; }

		/// <summary>
		/// Gets or sets the machine prefix id.
		/// </summary>
		public Guid? MachinePrefixId { get; set; }

		/// <summary>
		/// Gets or sets the administrators.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
		public IList<string> Administrators { get; set; }

		/// <summary>
		/// Gets or sets the support group.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
		public IList<string> Support { get; set; }

		/// <summary>
		/// Gets or sets the users.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
		public IList<string> Users { get; set; }
	}
}
