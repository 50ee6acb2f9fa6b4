/*
 * Wraps an InstanceType for display, with rounded memory and storage figures and pass-through
 * identifiers. Every property returns zero or null when no InstanceType is set, so a view made
 * with the parameterless constructor can be bound without null checks.
 */
using System;
using WellaNor.AmazonWSModel;

namespace WellaNor.Web.Common.Models
{
	public class InstanceTypeView
	{
		public InstanceTypeView() { }
		public InstanceTypeView(InstanceType instanceType)
		{
			InstanceType = instanceType;
		}

		public float MemoryGB { get { return InstanceType == null ? 0.0f : (float)Math.Round(InstanceType.Memory, 1); } }
		public float StorageGB { get { return InstanceType == null ? 0.0f : (float)Math.Round(InstanceType.InstanceStorage, 1); } }
		/// <summary>
		/// Multiplies Memory by 1024 and rounds to whole units, so 1.7 gives 1740.8, which is
		/// returned as 1741.
		/// </summary>
		public float MemoryMB { get { return InstanceType == null ? 0.0f : (float)Math.Round(InstanceType.Memory * 1024, 0); } }
		public string ApiName { get { return InstanceType == null ? null : InstanceType.ApiName; } }
		public int InstanceTypeId { get { return InstanceType == null ? 0 : InstanceType.Id; } }
		public short VirtualCores { get { return InstanceType == null ? (short)0 : InstanceType.VirtualCores; } }

		public global::WellaNor.AmazonWSModel.InstanceType InstanceType { get; set; }
	}
}
