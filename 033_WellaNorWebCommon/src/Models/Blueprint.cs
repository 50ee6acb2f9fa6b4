namespace WellaNor.Web.Common.Models
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;

	using WellaNor.ManagementModel;
	using WellaNor.Web.Common.Utilities;

	/// <summary>
	/// A class representing a provisionable blueprint.
	/// </summary>
	public class Blueprint
	{
		/// <summary>
		/// When null, Cost returns an empty string and MinCost and MaxCost stay unset.
		/// </summary>
		private MachineCostCalculator costCalculator;

		/// <summary>
		/// Initializes a new instance of the <see cref="Blueprint" /> class.
		/// </summary>
		public Blueprint()
		{
			// Without a template, BlueprintProperties stays null, so FindProperty and every
			// approval value return null.
			this.IsAvailableForUse = true;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Blueprint" /> class.
		/// </summary>
		/// <param name="template"><see cref="VirtualMachineTemplate" /> to use for calculating cost of usage.</param>
		/// <param name="group"><see cref="ProvisioningGroup" /> the template is associated to.</param>
		public Blueprint(VirtualMachineTemplate template, ProvisioningGroup group)
			: this(template, group, null, null)
		{
			// The chained constructor has already run Initialize. This assignment only restates
			// the default true.
			this.IsAvailableForUse = true;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Blueprint" /> class.
		/// </summary>
		/// <param name="template"><see cref="VirtualMachineTemplate" /> to use for calculating cost of usage.</param>
		/// <param name="group"><see cref="ProvisioningGroup" /> the template is associated to.</param>
		/// <param name="costCalculator">A <see cref="CostRange" /> calculator.</param>
		public Blueprint(VirtualMachineTemplate template, ProvisioningGroup group, MachineCostCalculator costCalculator)
			: this(template, group, costCalculator, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Blueprint" /> class.
		/// </summary>
		/// <param name="template"><see cref="VirtualMachineTemplate" /> to use for calculating cost of usage.</param>
		/// <param name="group"><see cref="ProvisioningGroup" /> the template is associated to.</param>
		/// <param name="costCalculator">A <see cref="CostRange" /> calculator.</param>
		/// <param name="appServiceBlueprint">App Service Blueprint, if the current Template is associated to one.</param>
		public Blueprint(VirtualMachineTemplate template, ProvisioningGroup group, MachineCostCalculator costCalculator, Blueprint appServiceBlueprint)
		{
			this.Template = template;
			this.Group = group;
			this.costCalculator = costCalculator;
			this.AppServiceBlueprint = appServiceBlueprint;
			// Must run after Template, Group, costCalculator and AppServiceBlueprint are assigned,
			// because Initialize reads all four.
			this.Initialize();
		}

		#region Properties

		/// <summary>
		/// Gets or sets the virtual machine template.
		/// </summary>
		public VirtualMachineTemplate Template { get; set; }

		/// <summary>
		/// Gets or sets the App Service Blueprint, if the current Template is associated to one. 
		/// </summary>
		public Blueprint AppServiceBlueprint { get; set; }

		/// <summary>
		/// Gets or sets the provisioning group.
		/// </summary>
		public ProvisioningGroup Group { get; set; }

		/// <summary>
		/// Gets the list of blueprint properties based on virtual machine template, global profile and provisioning group.
		/// App Service Properties that have the same name as the top-level blueprint properties are removed, unless they are Runtime Properties.
		/// </summary>
		public IList<EditableCustomProperty> BlueprintProperties { get; private set; }

		/// <summary>
		/// Gets the machine type.
		/// </summary>
		public MachineTypeT? TemplateMachineTypeT
		{
			get
			{
				// Null when there is no template. Every range property below follows the same
				// rule.
				return (this.Template != null) ? (MachineTypeT?)this.Template.MachineType : null;
			}
		}

		/// <summary>
		/// Gets the machine type.
		/// </summary>
		public string MachineType
		{
			get
			{
				// Its value is the enum name of the template's machine type, not a number.
				return (this.Template != null && this.TemplateMachineTypeT.HasValue) ? ((MachineTypeT)this.Template.MachineType).ToString() : null;
			}
		}

		/// <summary>
		/// Gets the minimum lease days.
		/// </summary>
		public int? MinLeaseDays
		{
			get
			{
				return (this.Template != null) ? (int?)this.Template.LeaseDays : null;
			}
		}

		/// <summary>
		/// Gets the maximum lease days.
		/// </summary>
		public int? MaxLeaseDays
		{
			get
			{
				return (this.Template != null) ? this.Template.LeaseDaysMax : null;
			}
		}

		/// <summary>
		/// Gets the number of lease days, as written by the submitting user, that triggered approval.
		/// </summary>
		public decimal? ApprovalLeaseDays
		{
			get { return this.GetApprovalValue("__approval_leasedays"); }
		}

		/// <summary>
		/// Gets the lease days.
		/// </summary>
		public string LeaseDays
		{
			get { return BuildRangeLabel<int?>(this.MinLeaseDays, this.MaxLeaseDays); }
		}

		/// <summary>
		/// Gets the expire days.
		/// </summary>
		public int? ExpireDays
		{
			get
			{
				// Expire days are reported only for virtual machines. Other machine types give
				// null even when the template has a value.
				return (this.Template != null && this.TemplateMachineTypeT == MachineTypeT.Virtual) ? (int?)this.Template.ExpireDays : null;
			}
		}

		/// <summary>
		/// Gets the minimum memory in mb.
		/// </summary>
		public long? MinMemory
		{
			get { return (this.Template != null) ? this.Template.MemoryMB : (long?)null; }
		}

		/// <summary>
		/// Gets the maximum memory in mb.
		/// </summary>
		public long? MaxMemory
		{
			get { return (this.Template != null) ? this.Template.MemoryMaxMB : (long?)null; }
		}

		/// <summary>
		/// Gets the amount of memory in MB, as submitted by the user that triggered approval.
		/// </summary>
		public decimal? ApprovalMemory
		{
			get { return this.GetApprovalValue("__approval_memory"); }
		}

		/// <summary>
		/// Gets the memory in mb.
		/// </summary>
		public string MemoryMB
		{
			get { return BuildRangeLabel<long?>(this.MinMemory, this.MaxMemory); }
		}

		/// <summary>
		/// Gets the minimum storage in gb.
		/// </summary>
		public long? MinStorage
		{
			get { return (this.Template != null) ? this.Template.DiskSize0GB : null; }
		}

		/// <summary>
		/// Gets the maximum storage in gb.
		/// </summary>
		public long? MaxStorage
		{
			get { return (this.Template != null) ? this.Template.DiskSizeMaxGB : null; }
		}

		/// <summary>
		/// Gets the amount of storage in GB that the user requested, causing approval to be triggered.
		/// </summary>
		public decimal? ApprovalStorage
		{
			get { return this.GetApprovalValue("__approval_disksize"); }
		}

		/// <summary>
		/// Gets the storage in gb.
		/// </summary>
		public string StorageGB
		{
			get { return BuildRangeLabel<long?>(this.MinStorage, this.MaxStorage); }
		}

		/// <summary>
		/// Gets the minimum cpu count.
		/// </summary>
		public int? MinCpu
		{
			get { return (this.Template != null) ? this.Template.CPUCount : null; }
		}

		/// <summary>
		/// Gets the maximum cpu count.
		/// </summary>
		public int? MaxCpu
		{
			get { return (this.Template != null) ? this.Template.CPUCountMax : null; }
		}

		/// <summary>
		/// Gets the number of CPUs that the submitting user requested, triggering approval.
		/// </summary>
		public decimal? ApprovalCpu
		{
			get { return this.GetApprovalValue("__approval_cpu"); }
		}

		/// <summary>
		/// Gets the cpu count.
		/// </summary>
		public string CpuCount
		{
			get { return BuildRangeLabel<int?>(this.MinCpu, this.MaxCpu); }
		}

		/// <summary>
		/// Gets the cost to lease this blueprint per full day in the express manager's currency.
		/// </summary>
		public string Cost
		{
			get
			{
				if (this.costCalculator != null)
				{
					// Recalculated on every read, not taken from the MinCost and MaxCost captured
					// at construction. Needs a non-null Template whenever a calculator is set.
					var costRange = this.costCalculator.CalculateTemplateCost(this.Template);

					return BuildRangeLabel<decimal>(costRange.MinDailyCost, costRange.MaxDailyCost);
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// Gets the icon Id to display for the current template
		/// </summary>
		public Guid DisplayIconId
		{
			get
			{
				// Throws NullReferenceException when Template is null. There is no null guard as
				// in the range properties.
				return this.Template.DisplayIconId ?? DisplayIcon.DefaultIconId;
			}
		}

		/// <summary>
		/// Gets or sets the minimum cost to lease this blueprint per day in the express manager's currency.
		/// </summary>
		public decimal? MinCost { get; set; }

		/// <summary>
		/// Gets or sets the maximum cost to lease this blueprint per day in the express manager's currency.
		/// </summary>
		public decimal MaxCost { get; set; }

		/// <summary>
		/// Gets the maximum number of machines that can be provisioned (at one time) for the current blueprint.
		/// </summary>
		public int? MaximumProvisionedMachines
		{
			get
			{
				int? maximumMachines = null;

				EditableCustomProperty groupProp = FindProperty("MaximumProvisionedMachines");
				if (groupProp != null)
				{
					int val = 0;
					// A present but unparsable value gives null, as a missing property does.
					if (int.TryParse(groupProp.PropertyValue, out val))
					{	
						maximumMachines = val;
					}
				}

				// Linked-clone limit
				EditableCustomProperty cloneTypeProp = FindProperty("__Clone_Type");
				// Linked clones are capped at 20: an explicit MaximumProvisionedMachines value
				// above 20 gives 20, and no value gives 20.
				if (cloneTypeProp != null && cloneTypeProp.PropertyValue == "Linked")
				{
					int hardLCLimit = 20;
					maximumMachines = maximumMachines.HasValue ? Math.Min(hardLCLimit, maximumMachines.Value) : hardLCLimit;
				}

				return maximumMachines;
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates whether the blueprint is available for use.
		/// </summary>
		public bool IsAvailableForUse { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Returns the <see cref="EditableCustomProperty" /> that represents the property name passed in.
		/// </summary>
		/// <param name="propertyName">Property name to find.</param>
		/// <returns>A <see cref="EditableCustomProperty"/> if the property is found; otherwise, <c>null</c>.</returns>
		public virtual EditableCustomProperty FindProperty(string propertyName)
		{
			// Returns null before initialization or when there is no template, so callers must
			// allow for a missing property.
			return this.BlueprintProperties != null 
				? this.BlueprintProperties.FirstOrDefault(p => string.Equals(propertyName, p.PropertyName, StringComparison.OrdinalIgnoreCase))
				: null;
		}

		/// <summary>
		/// Builds a range string label from min/max values.
		/// </summary>
		/// <typeparam name="T">Type of value to build.</typeparam>
		/// <param name="minValue">Minimum range value.</param>
		/// <param name="maxValue">Maximum range value.</param>
		/// <returns>Returns <c>string.Format(&quot;{0:C} to {1:C}&quot;, min, max)</c> if they are different;
		/// otherwise <c>string.Format(&quot;{0:C}&quot;, min)</c>. The currency format applies to decimal values only.</returns>
		private static string BuildRangeLabel<T>(T minValue, T maxValue) 
		{
			// A null or equal max gives a single label from min alone. With a null min and
			// non-null max, Equals throws a NullReferenceException. Only decimal values use the
			// "C" format; other numeric values print as plain numbers in the current culture.
			string fmt = typeof(T) == typeof(decimal) ? "C" : "G";
			if (maxValue != null && !minValue.Equals(maxValue))
			{
				return string.Format(CultureInfo.CurrentCulture, "{0:" + fmt + "} to {1:" + fmt + "}", minValue, maxValue);
			}
			else
			{
				return string.Format(CultureInfo.CurrentCulture, "{0:" + fmt + "}", minValue);
			}
		}

		/// <summary>
		/// Initializes the blueprint.
		/// </summary>
		private void Initialize()
		{
			// Group is read only within this branch. A template without a group throws during
			// property merging.
			if (this.Template != null)
			{
				if (this.costCalculator != null)
				{
					// Only MinCost and MaxCost get the values here. Without a calculator they stay
					// null and 0.
					CostRange costRange = this.costCalculator.CalculateTemplateCost(this.Template);
					this.MinCost = costRange.MinDailyCost;
					this.MaxCost = costRange.MaxDailyCost;
				}

				// Runs last because it reads Group and AppServiceBlueprint, which the constructor
				// has set by this point.
				InitializeBlueprintProperties();
			}
		}

		/// <summary>
		/// Sets the blueprint properties based on the combination of virtual machines template, group and blueprint properties.
		/// </summary>
		private void InitializeBlueprintProperties()
		{
			var combinedProperties = new List<CustomProperty>();

			// Only an exact, case-sensitive match on "__buildprofile_order" is taken. This differs
			// from FindProperty, which ignores case.
			CustomProperty orderProperty = Template.VirtualMachineTemplateProperties
				.Select(vmtp => (CustomProperty)vmtp)
				.Where(vmtp => vmtp.PropertyName == "__buildprofile_order")
				.FirstOrDefault();

			List<Guid> profileOrder = CustomProperty.GetGuidList(orderProperty);

			// Ids that match no profile on the template are skipped. Profiles not named in the
			// order list are never merged.
			foreach (Guid profileId in profileOrder)
			{
				var profile = this.Template.GlobalProfiles.Where(gp => gp.GlobalProfileID == profileId).FirstOrDefault();

				if (profile != null)
				{
					List<CustomProperty> profileProperties = profile.GlobalProfileProperties.Select(gpp => (CustomProperty)gpp).ToList();

					CustomProperty.MergeProperties(combinedProperties, profileProperties, CustomProperty.PropertyType.AllProperties);
				}
			}

			// Merge in virtual machine template properties.
			var vmtProperties = Template.VirtualMachineTemplateProperties.Select(vmtp => (CustomProperty)vmtp).ToList();
			CustomProperty.MergeProperties(combinedProperties, vmtProperties, CustomProperty.PropertyType.AllProperties);

			// Merge in provisioning group properties.
			var groupProperties = Group.ProvisioningGroupProperties.Select(pgp => (CustomProperty)pgp).ToList();
			CustomProperty.MergeProperties(combinedProperties, groupProperties, CustomProperty.PropertyType.AllProperties);

			// Remove any App Service Properties that have the same name as Top-level blueprint properties. Runtime properties will overwrite top-level properties.
			IEnumerable<string> appServicePropertyNames = this.AppServiceBlueprint == null ? new List<string>() : this.AppServiceBlueprint.BlueprintProperties.Select(prop => prop.PropertyName);

			// Profiles in build-profile order come first, then template properties, then group
			// properties, so a later merge can replace an earlier value. Each surviving property
			// gets a 1-based Id in that merged order.
			BlueprintProperties = combinedProperties
				.Where(prop => !appServicePropertyNames.Contains(prop.PropertyName) || prop.IsRuntime)
				.Select((prop, index) => new EditableCustomProperty(prop) { Id = index + 1 })
				.ToList();
		}

		/// <summary>
		/// Given a property name, look in the blueprint properties to find the approval threshold used by this template
		/// </summary>
		/// <param name="approvalPropertyName">Property to inspect for an approval threshold value.</param>
		/// <returns>The approval threshold encoded within the blueprint, or null if none was defined.</returns>
		private decimal? GetApprovalValue(string approvalPropertyName)
		{
			// Lookup ignores case and returns the first match in merged order. A value such as
			// "abc" or null yields null, as does a missing property. Parsing uses the current
			// culture, so "1,5" and "1.5" depend on the server's locale.
			EditableCustomProperty approvalProperty = this.FindProperty(approvalPropertyName);	// This will use the merged view of this template. 
			if (approvalProperty != null)
			{
				if (approvalProperty.PropertyValue != null)
				{
					decimal effectiveThreshold = 0;
					bool parseok = decimal.TryParse(approvalProperty.PropertyValue, out effectiveThreshold);
					if (parseok)
					{
						return effectiveThreshold;
					}
				}
			}

			return null;
		}

		#endregion
	}
}
