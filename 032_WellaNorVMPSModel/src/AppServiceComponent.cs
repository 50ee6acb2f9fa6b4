/*
 * Links one virtual machine to an app service and to the component template it was created from.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
	[Serializable]
	[DataContract(Namespace = "http://WellaNor.VMPS.Model")]
	public class AppServiceComponent : VrmEntity
	{
		[DataMember]
		public int Id { get; set; }

		[DataMember]
		public Guid VirtualMachineId { get; set; }

		[DataMember]
		public int AppServiceComponentTemplateId { get; set; }

		[DataMember]
		public Guid AppServiceId { get; set; }
	}
}
