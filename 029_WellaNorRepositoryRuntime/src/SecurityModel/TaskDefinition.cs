/*
 * Holds a task definition as an entity for WCF Data Services.
 */
using System.Data.Services.Common;

namespace WellaNor.Repository.Runtime.SecurityModel
{
    /// <summary>
    /// The key is the pair, so one Name may repeat under different ApplicationName values.
    /// </summary>
    [DataServiceKey("Name", "ApplicationName")]
    public class TaskDefinition
    {
        public string Name { get; set; }
        public string ApplicationName { get; set; }
        public string AdminPermission { get; set; }
    }
}
