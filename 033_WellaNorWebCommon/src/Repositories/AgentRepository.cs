using System;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Repositories
{
    /// <summary>
    /// The repository for agents
    /// </summary>
    public class AgentRepository : BaseRepository<Agent, ManagementModelEntities>, IRepository<Agent>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AgentRepository"/> class.
        /// </summary>
        /// <param name="session">The session.</param>
        public AgentRepository(IBusinessSession session)
            : base(session) 
        {            
        }

        /// <summary>
        /// Gets the agent by id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public override Agent GetById(object id)
        {
            // Only a boxed Guid is accepted; a Guid held as a string gives null.
            Guid? guidId = id as Guid?;
            if (!guidId.HasValue)
            {
                return null; 
            }
		
            // Build query
            return GetAll()
                .Filter(a => a.AgentID == guidId.Value)
                .FirstOrDefault();
        }
    }
}
