using System;
using System.Collections.Generic;
using System.Linq;
using WellaNor.ManagementModel;
using CommonServiceLocator;
using WellaNor.Repository;
using System.Linq.Expressions;
using WellaNor.Web.Common.Refactoring.Repositories;
using WellaNor.Web.Common.Refactoring.Models;

namespace WellaNor.Web.Common.Refactoring.Logic
{
    /// <summary>
    /// Read-only logic for agents: only GetAll and GetById have bodies, and the three write members
    /// throw NotImplementedException for every input.
    /// </summary>
    public class AgentLogic : IBaseLogic<AgentViewModel, AgentInputModel>
    {
        private readonly IUnitOfWorkFactory unitOfWorkFactory;

        public AgentLogic(IUnitOfWorkFactory unitOfWorkFactory)
        {
            this.unitOfWorkFactory = unitOfWorkFactory;
        }

        #region IBaseLogic<AgentViewModel, AgentInputModel> Members

        /// <summary>
        /// The tasks argument is never read. The projection is built over the repository query
        /// while the unit of work is still open, and the view models are created before it is disposed.
        /// </summary>
        public IEnumerable<AgentViewModel> GetAll(params string[] tasks)
        {
            using (var uow = unitOfWorkFactory.CreateUnitOfWork())
            {
                var agentRepository = uow.GetRepository<Agent>();

                return agentRepository
                    .GetAll()
                    .Select(agent => new AgentViewModel(agent))
                    .ToList();
            }
        }

        public AgentViewModel GetById(object id)
        {
            using (var uow = unitOfWorkFactory.CreateUnitOfWork())
            {
                var agentRepository = uow.GetRepository<Agent>();

                // An unknown id gives null, as the interface promises.
                var agent = agentRepository.GetById(id);
                if (agent == null)
                {
                    return null;
                }

                return new AgentViewModel(agent);
            }
        }

        public void Create(AgentInputModel item)
        {
            throw new NotImplementedException();
        }

        public void Update(AgentInputModel item)
        {
            throw new NotImplementedException();
        }

        public void Delete(AgentInputModel item)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
