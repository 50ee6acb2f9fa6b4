/*
 * Reads the application's appearance settings and named announcement messages. Each call opens its
 * own business session from the injected factory, so nothing is cached between calls.
 */
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Repositories;

namespace WellaNor.Web.Common.Services
{
    public class AppAppearanceService : IAppAppearanceService
    {
        public AppAppearanceService(IBusinessSessionFactory sessionFactory)
        {
            SessionFactory = sessionFactory;
        }

        protected IBusinessSessionFactory SessionFactory { get; set; }

        public virtual AppAppearance GetAppAppearance()
        {
            var session = SessionFactory.CreateSession();
            var repository = session.GetRepository<AppAppearance>();

            // Only the first appearance record is used; with none, the result is null.
            return repository.GetAll().FirstOrDefault();
        }


        public virtual string GetAnnouncementMessage(string announcementName, AppAppearance appAppearance)
        {
            var session = SessionFactory.CreateSession();
            var repository = session.GetRepository<Announcement>();

            var announcement = repository.GetAll().Filter(a => a.Name == announcementName).FirstOrDefault();

            string message = null;
            if (announcement != null)
            {
                message = announcement.Message;
            }
            

            // Placeholders are replaced only when both the announcement and the appearance exist,
            // and the app name and current user name are HTML-encoded before insertion. A missing
            // announcement returns null, and a missing appearance returns the message with its
            // placeholders left in place.
            if (appAppearance != null && announcement != null)
            {
                message = message.Replace("%APP_NAME%", System.Web.HttpUtility.HtmlEncode(appAppearance.AppName));
                message = message.Replace("%USER_NAME%", System.Web.HttpUtility.HtmlEncode(System.Web.HttpContext.Current.User.Identity.Name));
            }

            return message;
        }

    }
}
