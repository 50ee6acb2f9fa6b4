/*
 * Declares one call that records a user message under a group id, using the BaseModel UserLogType
 * rather than the Enums one.
 */
using System;
using WellaNor.Common.BaseModel;

namespace WellaNor.Common.Logging
{
    public interface IUserLogger
    {
        void UserLog(string user, string message, Guid groupID, UserLogType type);
    }
}
