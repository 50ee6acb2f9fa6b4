/*
 * Reads and writes Amazon virtual machine templates, keeping the links to their image and instance
 * types in step with the object. Add and Update both go through UpdateLinks after registering the
 * template with the context. Delete removes every instance-type link before deleting the template
 * itself.
 */
using System.Linq;
using WellaNor.AmazonWSModel;
using WellaNor.Repository;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Repositories
{
    public class AmazonVirtualMachineTemplateRepository : BaseRepository<AmazonVirtualMachineTemplate, AmazonWSModelEntities>, IRepository<AmazonVirtualMachineTemplate>
    {
        public AmazonVirtualMachineTemplateRepository(IBusinessSession session) : base(session) { }

        public override IServerBackedCollection<AmazonVirtualMachineTemplate> GetAll()
        {
            RepositoryServiceQuery<AmazonVirtualMachineTemplate> query = Context.AmazonVirtualMachineTemplates;
            // Templates come with their instance types and with the availability zones of the
            // image's regions.
            return ServerBackedCollectionFactory.Create(query)
                .Expand(a => a.Image.Regions.First().AvailabilityZones)
                .Expand(a => a.InstanceTypes);
        }

        public override AmazonVirtualMachineTemplate GetById(object id)
        {
            var intId = id as int?;
            if (!intId.HasValue)
            {
                return null;
            }
            return GetAll().Filter(a => a.Id == intId.Value).FirstOrDefault();
        }

        public override void Add(AmazonVirtualMachineTemplate item)
        {
            // isNew: true makes UpdateInstanceTypes treat every instance type on the item as a new
            // link, without loading any from the context.
            Context.AddToAmazonVirtualMachineTemplates(item);
            UpdateLinks(item, isNew: true);
        }

        public override void Update(AmazonVirtualMachineTemplate item)
        {
            Context.AttachIfNeeded("AmazonVirtualMachineTemplates", item);
            Context.UpdateObject(item);
            UpdateLinks(item, isNew: false);
        }

        public override void Delete(AmazonVirtualMachineTemplate item)
        {
            // The links are loaded and removed one by one before DeleteObject; ToList fixes the
            // set first, so the loop runs over a copy rather than the live property.
            Context.AttachIfNeeded("AmazonVirtualMachineTemplates", item);
            var instanceTypes = Context.LoadProperty(item, t => t.InstanceTypes).Cast<InstanceType>().ToList();
            foreach (InstanceType instanceType in instanceTypes)
            {
                Context.DeleteLink(item, t => t.InstanceTypes, instanceType);
            }
            Context.DeleteObject(item);
        }

        private void UpdateLinks(AmazonVirtualMachineTemplate amazonTemplate, bool isNew)
        {
            UpdateLink(amazonTemplate, t => t.Image, amazonTemplate.Image, "Images", isNew);
            UpdateInstanceTypes(amazonTemplate, isNew);
        }

        private void UpdateInstanceTypes(AmazonVirtualMachineTemplate amazonTemplate, bool isNew)
        {
            // Reconciles by Id: links that were loaded but are no longer on the item are deleted,
            // and item types not yet linked are attached and linked. For example, loaded {1, 2}
            // and item {2, 3} deletes the link to 1, adds the link to 3 and leaves 2 alone.
            var instanceTypes = amazonTemplate.InstanceTypes.ToList();
            var existingInstanceTypes = isNew ? new System.Collections.Generic.List<InstanceType>() : Context.LoadProperty(amazonTemplate, t => t.InstanceTypes).Cast<InstanceType>().ToList();
            foreach (InstanceType instanceType in existingInstanceTypes)
            {
                if (!instanceTypes.Exists(it => it.Id == instanceType.Id))
                {
                    Context.DeleteLink(amazonTemplate, t => t.InstanceTypes, instanceType);
                }
            }
            foreach (InstanceType instanceType in instanceTypes)
            {
                if (!existingInstanceTypes.Exists(it => it.Id == instanceType.Id))
                {
                    // Attached to the InstanceTypes set, if needed, before AddLink links it to the
                    // template.
                    Context.AttachIfNeeded("InstanceTypes", instanceType);
                    Context.AddLink(amazonTemplate, t => t.InstanceTypes, instanceType);
                }
            }
        }
    }
}
