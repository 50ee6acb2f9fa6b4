/*
 * Holds application-wide display settings and feature switches. The static logo sizes are not
 * DataMembers and stay local to each process.
 */
using System;
using WellaNor.Common.BaseModel;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
	[Serializable]
	[DataContract(Namespace = "http://WellaNor.VMPS.Model")]
	public class AppAppearance
	{
		/// <summary>
		/// Default logo height in pixels
		/// </summary>
		public static readonly int StockLogoHeight = 64;

		/// <summary>
		/// Maximum logo height in pixels.
		/// </summary>
		public static readonly int MaxLogoHeight = StockLogoHeight;

		/// <summary>
		/// Default logo width in pixels.
		/// </summary>
		public static readonly int StockLogoWidth = 262;

		/// <summary>
		/// Leaves every member at its default: strings and Logo null, numbers 0, switches false.
		/// </summary>
		public AppAppearance()
		{
		}

		[DataMember]
		public String AppName { get; set; }

		[DataMember]
		public ImageData Logo { get; set; }

		[DataMember]
		public DateTime? LastUpdate { get; set; }

		[DataMember]
		public bool EnabledStaticIPv4Service { get; set; }

        /// <summary>
        /// Starts at 0 unless set. The file gives no minimum.
        /// </summary>
        [DataMember]
        public int DefaultGridPageSize { get; set; }

		[DataMember]
		public bool EnableFlexCloneProvisioning { get; set; }

		[DataMember]
		public bool EnableComplexApprovals { get; set; }

        [DataMember]
        public bool EnableVirtualDataCenterSkill { get; set; }
	}
}
