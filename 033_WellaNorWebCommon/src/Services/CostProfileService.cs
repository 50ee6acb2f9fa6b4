/*
 * Lists every cost profile from a new business session, sorted by CostProfileName with Sort's
 * second argument set to false, and returns them as a list, so the query has already run when the
 * method returns.
 */
using System.Collections.Generic;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Repositories;

namespace WellaNor.Web.Common.Services
{
    public class CostProfileService : ICostProfileService
    {
        public CostProfileService(IBusinessSessionFactory sessionFactory)
        {
            SessionFactory = sessionFactory;
        }

        protected IBusinessSessionFactory SessionFactory { get; set; }

        public virtual IEnumerable<CostProfile> GetAllCostProfiles()
        {
            var session = SessionFactory.CreateSession();
            return session.GetRepository<CostProfile>().GetAll().Sort(c => c.CostProfileName, false).ToList();
        }
    }
}
