/*
 * Serves read access to DisplayIcon records: each call opens a new session from the injected
 * factory and asks that session's DisplayIcon repository for either all records or the one
 * matching an id.
 */
using System;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Repositories;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Services
{
    public class DisplayIconService : IDisplayIconService
    {
        public DisplayIconService( IBusinessSessionFactory sessionFactory)
        {
            SessionFactory = sessionFactory;
        }

        protected IBusinessSessionFactory SessionFactory { get; set; }

        public IServerBackedCollection<DisplayIcon> GetAllDisplayIcons()
        {
            var session = SessionFactory.CreateSession();
            return session.GetRepository<DisplayIcon>().GetAll();
        }

        public DisplayIcon GetDisplayIconById(Guid displayIconId)
        {
            // Each call makes its own session, so the two lookups share no session state.
            var session = SessionFactory.CreateSession();
            return session.GetRepository<DisplayIcon>().GetById( displayIconId);
        }
    }
}
