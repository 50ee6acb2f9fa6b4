
/*
 * Carries a target virtual machine plus the custom field name and value to write. Both strings are
 * set once in the constructor and cannot be changed from outside the class.
 */
namespace WellaNor.Vrm.Agent.vSphere
{
	internal class VSphereUpdateCustomFieldRequestData : HypervisorCreateRequestData<VSphereVirtualMachine>
	{
		public string FieldName { get; private set; }
		public string FieldValue { get; private set; }

		public VSphereUpdateCustomFieldRequestData(VSphereVirtualMachine machine, string fieldName, string fieldValue)
			: base(machine)
		{
			FieldName = fieldName;
			FieldValue = fieldValue;
		}
	}
}
