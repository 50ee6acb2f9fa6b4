/*
 * Holds one security application, keyed by Name for the data service, with virtual collections of
 * its role definitions, scopes and task definitions.
 */
using System.Collections.Generic;
using System.Data.Services.Common;

namespace WellaNor.Repository.Runtime.SecurityModel
{
    [DataServiceKey("Name")]
    public class Application
    {
        public string Name { get; set; }
        public virtual IEnumerable<RoleDefinition> RoleDefinitions { get; set; }
        public virtual IEnumerable<Scope> Scopes { get; set; }
        public virtual IEnumerable<TaskDefinition> TaskDefinitions { get; set; }
    }
}
