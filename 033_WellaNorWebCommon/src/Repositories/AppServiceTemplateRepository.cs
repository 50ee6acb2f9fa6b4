using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Repository;

namespace WellaNor.Web.Common.Repositories
{
    /// <summary>
    /// A class that represents an AppServiceTemplate repository for a Management Service.  It is an extension of the BaseRepository class
    /// </summary>
    public class AppServiceTemplateRepository : BaseRepository<AppServiceTemplate, ManagementModelEntities>
    {
        public AppServiceTemplateRepository( IBusinessSession session )
            : base( session )
        {
        }

        /// <summary>
        /// Returns an AppServiceTemplate given its id, full tree
        /// </summary>
        /// <param name="id">The id of the AppServiceTemplate</param>
        /// <returns>The AppServiceTemplate as an AppServiceTemplate type</returns>
        public override AppServiceTemplate GetById( object id )
        {
            // The id is cast straight to int, so a null or non-int id throws rather than returning
            // null as the other repositories do. Each First() or FirstOrDefault() inside Expand
            // only names a path through a collection for the service to expand; nothing is
            // evaluated on the client.
            return this.GetAll()
                       .Filter( ast => ast.Id == (int) id )
                       .Expand( ast => ast.AppServiceComponentTemplates )
                       .Expand( ast => ast.AppServiceComponentTemplates.First().VirtualMachineTemplate )
                       .Expand( ast => ast.AppServiceComponentTemplates.First().VirtualMachineTemplate.VirtualMachineTemplateProperties )
                       .Expand( ast => ast.AppServiceComponentTemplates.First().VirtualMachineTemplate.WorkflowInfo )
                       .Expand( ast => ast.AppServiceComponentTemplates.First().VirtualMachineTemplate.GlobalProfiles.FirstOrDefault().GlobalProfileProperties )
                       .Expand( ast => ast.AppServiceComponentTemplates.First().VirtualMachineTemplate.HostReservationPolicy )
                       .Expand( ast => ast.VirtualMachineTemplate )
                       .Expand( ast => ast.VirtualMachineTemplate.VirtualMachineTemplateProperties )
                       .Expand( ast => ast.VirtualMachineTemplate.WorkflowInfo )
                       .Expand( ast => ast.VirtualMachineTemplate.GlobalProfiles.FirstOrDefault().GlobalProfileProperties )
                       .Expand( ast => ast.VirtualMachineTemplate.HostReservationPolicy )
                       .FirstOrDefault();
        }
    }
}
