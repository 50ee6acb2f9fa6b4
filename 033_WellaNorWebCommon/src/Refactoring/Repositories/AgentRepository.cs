/*
 * Repository for Agent entities that reuses the base repository and adds a lookup by AgentID
 * taking the id as an object.
 */
using System;
using System.Linq;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Refactoring.Repositories
{
    public class AgentRepository : BaseRepository<Agent, ManagementModelEntities>, IRepository<Agent>
    {
        /// <inheritdoc />
        public AgentRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <inheritdoc />
        public override Agent GetById(object id)
        {
            // The as Guid? cast gives no value for a null id or any id that is not a boxed Guid,
            // so those ids return null without a query.
            Guid? agentId = id as Guid?;

			if (!agentId.HasValue)
				return null;

            return Context.Agent.Where(ag => ag.AgentID == agentId && true).FirstOrDefault();
        }
    }
}
