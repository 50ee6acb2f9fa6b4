using System;
using System.Activities;
using System.ComponentModel;
using System.Linq;
using System.Management.Automation;
using WellaNor.Repository;
using WellaNor.ManagementModel;
using System.Drawing;
using WellaNor.Cdk.Activities.Presentation;

namespace WellaNor.Cdk.Activities
{
	/// <summary>
	/// Sets property name and value on a provided machine.
	/// </summary>
	[Designer(typeof(SetMachinePropertyDesigner))]
    [ToolboxBitmap(typeof(SetMachineProperty), "Presentation.Cdk_Toolbox.bmp")]
	public sealed class SetMachineProperty : CodeActivity
	{
		/// <summary>
		/// Machine ID targeted by this activity.
		/// </summary>
        [RequiredArgument]
		public InArgument<Guid> MachineId { get; set; }

		/// <summary>
		/// Name of property to set.
		/// </summary>
		[RequiredArgument]
		public InArgument<string> PropertyName { get; set; }

		/// <summary>
		/// Property value.
		/// </summary>
		[RequiredArgument]
		public InArgument<string> PropertyValue { get; set; }

		/// <summary>
		/// Whether property should be encrypted.
		/// </summary>
		public InArgument<bool> IsEncrypted { get; set; }

		/// <summary>
		/// Whether property should be hidden.
		/// </summary>
		public InArgument<bool> IsHidden { get; set; }

		/// <summary>
		/// Whether the property is a runtime property.
		/// </summary>
		public InArgument<bool> IsRuntime { get; set; }

		/// <summary>
		/// Sets a property on a given machine.
		/// </summary>
		/// <param name="context">The context of this activity execution.</param>
		protected override void Execute(CodeActivityContext context)
		{
			// IsHidden and IsRuntime are read only when a new property is created, so they are
			// fetched later, inside that branch.
			Guid machineId = MachineId.Get(context);
			string propertyName = PropertyName.Get(context);
			string propertyValue = PropertyValue.Get(context);
			bool encrypted = IsEncrypted.Get(context);

			// Each execution opens its own model context, so nothing tracked here outlives this
			// call; the context is discarded after SaveChanges.
			ManagementModelEntities model = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
            var machine = (from v in model.VirtualMachines
                           where v.VirtualMachineID == machineId
                           select v).FirstOrDefault();
			// Checking the machine first means an unknown ID fails here instead of creating a
			// property with no owning machine.
			if (machine == null)
				throw Diagnostics.InvalidOperationException(Messages.CannotFindMachine, machineId);

			// Properties are matched by machine and exact name; if duplicates exist,
			// FirstOrDefault updates only the first one returned.
			VirtualMachineProperty property = (from p in model.VirtualMachineProperties
											   where p.VirtualMachine.VirtualMachineID == machineId && p.PropertyName == propertyName
											   select p).FirstOrDefault();

			if (property == null)
			{
				// The stored value is scrambled before it leaves this process whenever the
				// encrypted flag is set; the flag is saved with it.
				property = new VirtualMachineProperty
				{
					PropertyName = propertyName,
					PropertyValue = encrypted ? ScramblerHelpersClient.Scramble(propertyValue) : propertyValue,
					IsEncrypted = encrypted,
					IsHidden  = IsHidden.Get(context),
					IsRuntime = IsRuntime.Get(context),
					VirtualMachine = machine
				};
                // The entity must be tracked by the context before SetLink below can refer to it.
                model.AddToVirtualMachineProperties(property);

				// The context does not persist a relationship just because the navigation property
				// is assigned, so the link to the machine is registered explicitly.
				model.SetLink(property, p => p.VirtualMachine, machine);
			}
			else
			{
				// Only the value is replaced, scrambled again when the stored encrypted flag is set; the
				// existing property's stored flags are not touched here.
				property.PropertyValue = property.IsEncrypted ? ScramblerHelpersClient.Scramble(propertyValue) : propertyValue;
                // UpdateObject marks the entity as modified so that SaveChanges sends the change.
                model.UpdateObject(property);
			}

			// Both branches are sent in one save; any failure surfaces as an exception from this
			// call.
			model.SaveChanges();
		}
	}
}
