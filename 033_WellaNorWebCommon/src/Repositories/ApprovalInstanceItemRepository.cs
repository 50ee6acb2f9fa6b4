#region Using Directives

using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;

#endregion

namespace WellaNor.Web.Common.Repositories
{
	/// <summary>
	/// Repository for Approval Instance Items
	/// </summary>
	public class ApprovalInstanceItemRepository : BaseRepository<ApprovalInstanceItem, ManagementModelEntities>, IRepository<ApprovalInstanceItem>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ApprovalInstanceItemRepository"/> class.
		/// </summary>
		/// <param name="session">The session.</param>
		public ApprovalInstanceItemRepository(IBusinessSession session)
			: base(session) 
		{		
		}

		/// <summary>
		/// Gets the by id.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns></returns>
		public override ApprovalInstanceItem GetById(object id)
		{
            // Only a boxed int is accepted; a long or a string gives null rather than a failed
            // lookup.
            int? intId = id as int?;
            if (!intId.HasValue)
            {
                return null;
            }
			
            // Build query
            return this.GetAll()
				.Expand(aii => aii.ProvisioningGroup)
				.Expand(aii => aii.ApprovalInstance.StateOperation.VirtualMachine.VirtualMachineExt)
				.Expand(aii => aii.ApprovalInstance.StateOperation.VirtualMachine.VirtualMachineTemplate)
				.Expand(aii => aii.ApprovalInstance.StateOperation.StateOperationProperties)
				.Expand(aii => aii.ApprovalInstance.ApprovalInstanceItems)
				.Expand(aii => aii.ApprovalInstance.ApprovalDefinition)
				.Filter(a => a.Id == intId.Value)
				.FirstOrDefault();
		}
	}
}
