using System;
using System.Globalization;

namespace WellaNor.ManagementModel
{
    /// <summary>
    /// This class was created to assist with logging different types of logging.
    /// </summary>
    public static class LogUserLogsHelpers
    {
        /// <summary>
        /// Creates and logs a user log entry for the given user.
        /// </summary>
        /// <param name="dataContext">The data service context.</param>
        /// <param name="userName">The user who triggered the event.</param>
        /// <param name="group">The group being logged to.</param>
        /// <param name="severity">The severity of the log event.</param>
        /// <param name="message">The message being logged.</param>
        public static void WriteToUserLog(ManagementModelEntities dataContext, string userName, ProvisioningGroup group, UserLogSeverity severity, string message)
        {
            UserLog userLog = new UserLog
                                  {
                                      Timestamp = DateTime.UtcNow,
                                      UserName = userName,
                                      ProvisioningGroup = group,
                                      Message = message,
                                      Type = Convert.ToByte(severity, CultureInfo.InvariantCulture)
                                  };

            // The entry must be added to the context before SetLink, since a link can only be set
            // on a tracked entity.
            dataContext.AddToUserLogs(userLog);
            // With no group, no link is set and the entry is saved without a group.
            if (userLog.ProvisioningGroup != null)
            {
                dataContext.SetLink(userLog, ul => ul.ProvisioningGroup, userLog.ProvisioningGroup);
            }

            // Saves everything pending in this context, not only this entry.
            dataContext.SaveChanges();
        }

        /// <summary>
        /// Creates and logs to two different users if they are different.
        /// </summary>
        /// <param name="dataContext">The datacontext.</param>
        /// <param name="userName1">the user who triggered the event.</param>
        /// <param name="userName2">the user impacted by the event.</param>
        /// <param name="group">The group being logged to.</param>
        /// <param name="severity">The message severity.</param>
        /// <param name="message">The message being logged.</param>
        public static void WriteToUserLog(ManagementModelEntities dataContext, string userName1, string userName2, ProvisioningGroup group, UserLogSeverity severity, string message)
        {
            UserLog userLog = new UserLog
                                  {
                                      Timestamp = DateTime.UtcNow,
                                      UserName = userName1,
                                      ProvisioningGroup = group,
                                      Message = message,
                                      Type = Convert.ToByte(severity, CultureInfo.InvariantCulture)
                                  };
            dataContext.AddToUserLogs(userLog);

            if (userLog.ProvisioningGroup != null)
            {
                dataContext.SetLink(userLog, ul => ul.ProvisioningGroup, userLog.ProvisioningGroup);
            }

            // The comparison is ordinal and case-sensitive, so names that differ only in case
            // produce two entries; equal names, including two nulls, produce one.
            if (userName1 != userName2)
            {
                // The copy gets its own timestamp, which may differ slightly from the first entry.
                UserLog userLogCopy = new UserLog
                                          {
                                              Timestamp = DateTime.UtcNow,
                                              UserName = userName2,
                                              ProvisioningGroup = group,
                                              Message = message,
                                              Type = Convert.ToByte(severity, CultureInfo.InvariantCulture)
                                          };

                dataContext.AddToUserLogs(userLogCopy);
                // This checks the first entry's group, which is the same group the copy was given.
                if (userLog.ProvisioningGroup != null)
                {
                    dataContext.SetLink(userLogCopy, ul => ul.ProvisioningGroup, userLogCopy.ProvisioningGroup);
                }
            }

            // One SaveChanges call submits both entries and their links together.
            dataContext.SaveChanges();
        }
    }
}
