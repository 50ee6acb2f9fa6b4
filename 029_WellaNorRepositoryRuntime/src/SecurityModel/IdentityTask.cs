/*
 * Data-service entity tying a principal's SID to a task definition within an application, scope
 * and role assignment.
 */
using System.Data.Services.Common;

namespace WellaNor.Repository.Runtime.SecurityModel
{
    /// <summary>
    /// The key spans all five names; TaskData is extra, and Identity is loaded on expand from Sid.
    /// </summary>
    [DataServiceKey("Sid", "ApplicationName", "ScopeName", "RoleAssignmentName", "TaskDefinitionName")]
    public class IdentityTask
    {
        public string Sid { get; set; }
        public string ApplicationName { get; set; }
        public string ScopeName { get; set; }
        public string RoleAssignmentName { get; set; }
        public string TaskDefinitionName { get; set; }
        public string TaskData { get; set; }
        public virtual Identity Identity { get; set; }
    }
}
