/*
 * Ties a virtual machine template to six optional script texts that run before and after
 * provisioning, startup and shutdown.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
	[Serializable]
	[DataContract(Namespace = "http://WellaNor.VMPS.Model")]
	public class AppServiceTemplate : VrmEntity
	{
		[DataMember]
		public int Id { get; set; }

		[DataMember]
		public Guid VirtualMachineTemplateId { get; set; }

		[DataMember]
		public String PreProvisioningScript { get; set; }

		[DataMember]
		public String PostProvisioningScript { get; set; }

		[DataMember]
		public String PreStartupScript { get; set; }

		[DataMember]
		public String PostStartupScript { get; set; }

		[DataMember]
		public String PreShutdownScript { get; set; }

		[DataMember]
		public String PostShutdownScript { get; set; }
	}
}
