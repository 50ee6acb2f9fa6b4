/*
 * Describes one tier of an app service template: the machine template to use, instance bounds, and
 * startup and shutdown positions.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
	[Serializable]
	[DataContract(Namespace = "http://WellaNor.VMPS.Model")]
	public class AppServiceComponentTemplate : VrmEntity
	{
		[DataMember]
		public int Id { get; set; }

		[DataMember]
		public Guid VirtualMachineTemplateId { get; set; }

		[DataMember]
		public int AppServiceTemplateId { get; set; }

		/// <summary>
		/// Nothing here checks that the minimum is no larger than the maximum.
		/// </summary>
		[DataMember]
		public int MinimumInstances { get; set; }

		[DataMember]
		public int MaximumInstances { get; set; }

		[DataMember]
		public int StartupOrder { get; set; }

		[DataMember]
		public int ShutdownOrder { get; set; }
	}
}
