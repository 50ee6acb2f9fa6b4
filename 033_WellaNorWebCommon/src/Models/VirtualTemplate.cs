/*
 * Adapts a VirtualMachineTemplate as a template with MachineType value 0 and maps clone and Scvmm
 * settings onto string properties of the base template. Action is derived from these properties:
 * without "__clonefrom" the template is Create, otherwise "__Clone_Type" chooses between
 * LinkedClone, NetAppFlexClone and FullClone. Setting Action keeps those properties and the
 * snapshot settings consistent. CloneTemplateName writes the same "__clonefrom" property that
 * Action checks.
 */
using System.Globalization;
using WellaNor.Common;
using WellaNor.Web.Common.Utilities;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Models
{
	public class VirtualTemplate : BaseTemplate
	{
		public VirtualTemplate() : this(null) {}
        public VirtualTemplate(VirtualMachineTemplate machineTemplate) :
			base(machineTemplate)
		{
            // IT loops in the designer when Common.Enums.MachineType is used as designer tries to locate those assembly too
		    MachineType = (WellaNor.Common.Enums.MachineType) (0);
		}

		public TemplateAction? Action
		{
			get
			{
				// Create is the starting value, so this getter never returns null despite the
				// nullable type.
				TemplateAction? action = TemplateAction.Create;
				if (HasPropertyValue("__clonefrom"))
				{
					string cloneType = GetPropertyValue("__Clone_Type");
					switch (cloneType)
					{
						case "Linked":
							action = TemplateAction.LinkedClone;
							break;
						case "NetAppFlexClone":
							action = TemplateAction.NetAppFlexClone;
							break;
						// Any other clone type, including an empty or missing one, reads as
						// FullClone.
						default:
							action = TemplateAction.FullClone;
							break;
					}
				}
				return action;
			}
			set
			{
				// Removing both clone properties makes the getter return Create again.
				if (value == TemplateAction.Create)
				{
					RemoveProperty("__clonefrom");
					RemoveProperty("__Clone_Type");
				}
				else
				{
					if (!HasPropertyValue("__clonefrom"))
					{
						// Adds an empty placeholder only when the property is absent, so an
						// existing CloneTemplateName is kept when the clone kind changes.
						SetPropertyValue("__clonefrom", string.Empty, false);
					}
					// add it always cause we don't always have cloneTemplateId
					string cloneType = string.Empty;
					switch (value)
					{
						case TemplateAction.LinkedClone:
							cloneType = "Linked";
							break;
						case TemplateAction.NetAppFlexClone:
							cloneType = "NetAppFlexClone";
							break;
					}
					// FullClone stores an empty string here, which the getter's default branch
					// reads back as FullClone.
					SetPropertyValue("__Clone_Type", cloneType);

					// Every clone kind except LinkedClone clears all three snapshot settings.
					if (value != TemplateAction.LinkedClone)
					{
						// delete snapshot properties
						DeleteSnapshot = null;
						CloneSnapshotId = null;
						CloneSnapshotName = null;
					}
				}
			}
		}

		public bool HasCloneAction
		{
			get
			{
				// True for every Action value except Create.
				return Action == TemplateAction.FullClone
					   || Action == TemplateAction.LinkedClone
					   || Action == TemplateAction.NetAppFlexClone;
			}
		}

		public string ScvmmVirtualHardDisk
		{
			get
			{
				return GetPropertyValue("__vhd");
			}
			set
			{
				SetPropertyValue("__vhd", value);
			}
		}

		public string ScvmmIso
		{
			get
			{
				return GetPropertyValue("__iso");
			}
			set
			{
				SetPropertyValue("__iso", value);
			}
		}

		public string ScvmmHardwareProfile
		{
			get
			{
				return GetPropertyValue("__hardware_profile");
			}
			set
			{
				SetPropertyValue("__hardware_profile", value);
			}
		}

		public string CloneTemplateId
		{
			get
			{
				return GetPropertyValue("__clonefromid");
			}
			set
			{
				SetPropertyValue("__clonefromid", value, false);
			}
		}

		public string CloneTemplateName
		{
			get
			{
				return GetPropertyValue("__clonefrom");
			}
			set
			{
				SetPropertyValue("__clonefrom", value, false);
			}
		}

		public string CloneSpec
		{
			get
			{
				return GetPropertyValue("__clonespec");
			}
			set
			{
				SetPropertyValue("__clonespec", value, false);
			}
		}

		public bool? DeleteSnapshot
		{
			get
			{
				string s = GetPropertyValue("__Clone_DeleteSnapshotWithBlueprint");
				// An absent property reads as false, so the getter never yields null even though
				// null can be stored.
				return s == null ? false : s.ToBoolean();
			}
			set
			{
				SetPropertyValue("__Clone_DeleteSnapshotWithBlueprint", value == null ? null : value.Value.ToString(CultureInfo.CurrentCulture), false);
			}
		}

		public int? CloneSnapshotId
		{
			get
			{
				string s = GetPropertyValue("__Clone_SnapshotId");
				// Absent means null; stored text is converted with ToInt.
				return s == null ? (int?)null : s.ToInt();
			}
			set
			{
				SetPropertyValue("__Clone_SnapshotId", value == null ? null : value.Value.ToString(CultureInfo.CurrentCulture), false);
			}
		}

		public string CloneSnapshotName
		{
			get
			{
				return GetPropertyValue("__Clone_SnapshotText");
			}
			set
			{
				SetPropertyValue("__Clone_SnapshotText", value, false);
			}
		}
	}
}
