/*
 * A Request whose constructor presets its request type ID to 1.
 */
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Models
{
	public class LeaseExtensionRequest : Request
	{
		public LeaseExtensionRequest()
		{
			RequestTypeID = 1;
		}
	}
}
