/*
 * Entity Framework object context over the CoreModelEntities container. Either constructor opens
 * it with lazy loading off. Each entity set is created on first access and kept in a field for the
 * context's lifetime, and three Add methods queue new global property rows. Set names passed to
 * CreateObjectSet and AddObject must match the container's set names.
 */
namespace WellaNor.Repository.Runtime.CoreModel
{
    using System.Data.EntityClient;
    using System.Data.Objects;

    /// <summary>
    /// Object context of the CoreModel: global properties (group, subgroup, item) and e-mail
    /// templates and requests.
    /// </summary>
    public partial class CoreModelEntities : ObjectContext
    {
        private ObjectSet<GlobalPropertyGroup> globalPropertyGroups;

        private ObjectSet<GlobalPropertySubGroup> globalPropertySubGroups;

        private ObjectSet<GlobalPropertyItem> globalPropertyItems;

        private ObjectSet<EmailTemplate> emailTemplates;

        private ObjectSet<EmailRequest> emailRequests;

        public CoreModelEntities(string connectionString)
            : base(connectionString, "CoreModelEntities")
        {
            // With lazy loading off, navigation properties stay empty unless a query includes them
            // or they are loaded explicitly.
            this.ContextOptions.LazyLoadingEnabled = false;
        }

        public CoreModelEntities(EntityConnection connection)
            : base(connection, "CoreModelEntities")
        {
            this.ContextOptions.LazyLoadingEnabled = false;
        }

        public ObjectSet<GlobalPropertyGroup> GlobalPropertyGroups
        {
            // Created once per context instance; later reads return the same ObjectSet.
            get { return this.globalPropertyGroups ?? (this.globalPropertyGroups = this.CreateObjectSet<GlobalPropertyGroup>("GlobalPropertyGroups")); }
        }

        public ObjectSet<GlobalPropertySubGroup> GlobalPropertySubGroups
        {
            get { return this.globalPropertySubGroups ?? (this.globalPropertySubGroups = this.CreateObjectSet<GlobalPropertySubGroup>("GlobalPropertySubGroups")); }
        }

        public ObjectSet<GlobalPropertyItem> GlobalPropertyItems
        {
            get { return this.globalPropertyItems ?? (this.globalPropertyItems = this.CreateObjectSet<GlobalPropertyItem>("GlobalPropertyItems")); }
        }

        public ObjectSet<EmailTemplate> EmailTemplates
        {
            get { return this.emailTemplates ?? (this.emailTemplates = this.CreateObjectSet<EmailTemplate>("EmailTemplates")); }
        }

        public ObjectSet<EmailRequest> EmailRequests
        {
            get { return this.emailRequests ?? (this.emailRequests = this.CreateObjectSet<EmailRequest>("EmailRequests")); }
        }

        public void AddToGlobalPropertyGroups(GlobalPropertyGroup globalPropertyGroup)
        {
            // AddObject puts the entity in the Added state; it is inserted on the next
            // SaveChanges.
            this.AddObject("GlobalPropertyGroups", globalPropertyGroup);
        }

        public void AddToGlobalPropertySubGroups(GlobalPropertySubGroup globalPropertySubGroup)
        {
            this.AddObject("GlobalPropertySubGroups", globalPropertySubGroup);
        }

        public void AddToGlobalPropertyItems(GlobalPropertyItem globalPropertyItem)
        {
            this.AddObject("GlobalPropertyItems", globalPropertyItem);
        }
    }
}
