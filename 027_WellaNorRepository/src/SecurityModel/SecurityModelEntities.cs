// Client classes of the repository's SecurityModel entities; their server side is
// WellaNor.Repository.Runtime.SecurityModel.
namespace WellaNor.Repository.SecurityModel
{
    using System.Collections.ObjectModel;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;

    /// <summary>
    /// Keyed by Name alone; the other entities here add ApplicationName to their keys, so their
    /// names only need to be unique within one application.
    /// </summary>
    [DataContract(IsReference = true)]
    [DataServiceKey("Name")]
    public class Application
    {
        /// <summary>
        /// All three collections start empty, and their setters below ignore null, so they are
        /// never null after construction or assignment.
        /// </summary>
        private Collection<RoleDefinition> roleDefinitions = new Collection<RoleDefinition>();
        private Collection<Scope> scopes = new Collection<Scope>();
        private Collection<TaskDefinition> taskDefinitions = new Collection<TaskDefinition>();

        [DataMember] public string Name { get; set; }

        [DataMember]
        public Collection<RoleDefinition> RoleDefinitions
        {
            get { return this.roleDefinitions; }
            // Null is ignored, keeping the existing RoleDefinitions collection.
            set { if (value != null) this.roleDefinitions = value; }
        }

        [DataMember]
        public Collection<Scope> Scopes
        {
            get { return this.scopes; }
            set { if (value != null) this.scopes = value; }
        }

        [DataMember]
        public Collection<TaskDefinition> TaskDefinitions
        {
            get { return this.taskDefinitions; }
            set { if (value != null) this.taskDefinitions = value; }
        }
    }

    /// <summary>
    /// The compound key means two applications may each define a role with the same Name, and the
    /// client keeps them as two separate entities.
    /// </summary>
    [DataContract(IsReference = true)]
    [DataServiceKey("Name", "ApplicationName")]
    public class RoleDefinition
    {
        /// <summary>
        /// Starts empty; the setter keeps it from being replaced by null.
        /// </summary>
        private Collection<TaskDefinition> taskDefinitions = new Collection<TaskDefinition>();

        [DataMember] public string Name { get; set; }
        [DataMember] public string ApplicationName { get; set; }

        [DataMember]
        public Collection<TaskDefinition> TaskDefinitions
        {
            get { return this.taskDefinitions; }
            set { if (value != null) this.taskDefinitions = value; }
        }
    }

    /// <summary>
    /// Key is Name plus ApplicationName, not Id, so the Id value plays no part in how the data
    /// service context identifies a Scope.
    /// </summary>
    [DataContract(IsReference = true)]
    [DataServiceKey("Name", "ApplicationName")]
    public class Scope
    {
        private Collection<RoleAssignment> roleAssignments = new Collection<RoleAssignment>();

        [DataMember] public string Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string ApplicationName { get; set; }

        [DataMember]
        public Collection<RoleAssignment> RoleAssignments
        {
            get { return this.roleAssignments; }
            set { if (value != null) this.roleAssignments = value; }
        }
    }

    /// <summary>
    /// Three-part key: a role assignment name only needs to be unique within its scope and
    /// application.
    /// </summary>
    [DataContract(IsReference = true)]
    [DataServiceKey("Name", "ScopeName", "ApplicationName")]
    public class RoleAssignment
    {
        private Collection<Identity> identities = new Collection<Identity>();

        [DataMember] public string Name { get; set; }
        [DataMember] public string ScopeName { get; set; }
        [DataMember] public string ApplicationName { get; set; }
        [DataMember] public string TaskData { get; set; }
        /// <summary>
        /// Single reference to the RoleDefinition this assignment applies; it is not part of the
        /// key.
        /// </summary>
        [DataMember] public RoleDefinition RoleDefinition { get; set; }

        [DataMember]
        public Collection<Identity> Identities
        {
            get { return this.identities; }
            // Null is ignored, so Identities stays the collection already held.
            set { if (value != null) this.identities = value; }
        }
    }

    /// <summary>
    /// Keyed by Sid, so two Identity objects with the same Sid are one entity even if their Name
    /// values differ.
    /// </summary>
    [DataContract(IsReference = true)]
    [DataServiceKey("Sid")]
    public class Identity
    {
        [DataMember] public string Sid { get; set; }
        [DataMember] public string Name { get; set; }
    }

    [DataContract(IsReference = true)]
    [DataServiceKey("Name", "ApplicationName")]
    public class TaskDefinition
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public string ApplicationName { get; set; }
    }

    /// <summary>
    /// Five-part key, so there is one row per combination of identity, application, scope, role
    /// assignment and task definition; the same task reached through two role assignments gives two
    /// distinct rows.
    /// </summary>
    [DataContract(IsReference = true)]
    [DataServiceKey("Sid", "ApplicationName", "ScopeName", "RoleAssignmentName", "TaskDefinitionName")]
    public class IdentityTask
    {
        [DataMember] public string Sid { get; set; }
        [DataMember] public string ApplicationName { get; set; }
        [DataMember] public string ScopeName { get; set; }
        [DataMember] public string RoleAssignmentName { get; set; }
        [DataMember] public string TaskDefinitionName { get; set; }
        [DataMember] public string TaskData { get; set; }
    }
}
