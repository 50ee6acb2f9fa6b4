/*
 * Client-side context for two entity sets of the repository service, with data-contract entity
 * classes. Each set is reached through a query built on the entity set name, and new e-mail
 * templates are added under that same name.
 */
namespace WellaNor.Repository.CoreModel
{
    using System;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;

    /// <summary>
    /// Client context of the repository's CoreModel (global properties and e-mail templates); the
    /// server side is WellaNor.Repository.Runtime.CoreModel.
    /// </summary>
    public class CoreModelEntities : RepositoryServiceContext
    {
        public CoreModelEntities(Uri serviceRoot)
            : base(serviceRoot)
        {
        }

        public RepositoryServiceQuery<GlobalPropertyItem> GlobalPropertyItems
        {
            // A new query object is built on each access, and the string must match the service's
            // entity set name exactly.
            get { return new RepositoryServiceQuery<GlobalPropertyItem>(this, "GlobalPropertyItems"); }
        }

        public RepositoryServiceQuery<EmailTemplate> EmailTemplates
        {
            get { return new RepositoryServiceQuery<EmailTemplate>(this, "EmailTemplates"); }
        }

        public void AddToEmailTemplates(EmailTemplate value)
        {
            // Adds the template to the context under the entity set name used by the
            // EmailTemplates query.
            this.AddObject("EmailTemplates", value);
        }
    }

    /// <summary>
    /// IsReference keeps object identity during serialization, so an instance reached twice is
    /// written once. DataServiceKey makes Id the key that identifies each entity.
    /// </summary>
    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class GlobalPropertyItem
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string DisplayName { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public string Value { get; set; }
        [DataMember] public bool IsEncrypted { get; set; }
        [DataMember] public bool IsReadOnly { get; set; }
        [DataMember] public bool IsHidden { get; set; }
    }

    /// <summary>
    /// Same contract as GlobalPropertyItem: references are preserved and Id is the key.
    /// </summary>
    [DataContract(IsReference = true)]
    [DataServiceKey("Id")]
    public class EmailTemplate
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string DisplayName { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public string SubjectTemplate { get; set; }
        [DataMember] public string BodyTemplate { get; set; }
    }
}
