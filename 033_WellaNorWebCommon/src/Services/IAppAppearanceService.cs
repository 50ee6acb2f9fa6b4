/*
 * Returns an AppAppearance and looks up an announcement message by name within an appearance
 * passed in, so one fetched appearance can serve several message lookups.
 */
using System.Diagnostics.CodeAnalysis;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Services
{
    public interface IAppAppearanceService
    {
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This method perfrom a Great deal of work, so a function is more appropriate")]
        AppAppearance GetAppAppearance();
        string GetAnnouncementMessage(string announcementName, AppAppearance appAppearance);
    }
}
