/*
 * Sets one custom field on a vSphere virtual machine. It looks up the machine's managed object
 * reference, then writes the field name and value taken from the request data.
 */
using System;
using Evteto.VSphereInterface;
using EvteTo.vSphere;
using ManagedObjectReference = EvteTo.vSphere.ManagedObjectReference;

namespace WellaNor.Vrm.Agent.vSphere
{
	class VSphereUpdateCustomFieldRequest : VSphereActionRequest<VSphereUpdateCustomFieldRequestData>
	{
		public VSphereUpdateCustomFieldRequest(VSphereUpdateCustomFieldRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer)
			: base(requestData, hypervisorData, vsphereServer)
		{ }


		protected override void ExecuteImpl()
		{
			ManagedObjectReference vmMoRef = FindVirtualMachineMoRefByUuid(RequestData.Machine);

			// Throwing here stops the request before any write when no matching machine is found.
			if (vmMoRef == null)
				throw new InvalidOperationException(string.Format("Cannot find the {0} virtual machine", RequestData.Machine.Name));

			SetVirtualMachineCustomField(vmMoRef, RequestData.FieldName, RequestData.FieldValue);
		}
	}
}
