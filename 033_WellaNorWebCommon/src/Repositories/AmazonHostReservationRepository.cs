/*
 * Repository for AmazonHostReservation entities over the AmazonWSModelEntities context. Reads
 * eagerly expand the key pair selection, key pair, zones, security groups, subnets and the load
 * balancers' zones, and GetById filters that query by an int id. Add and Update register the
 * entity and then sync its key pair and link collections through the base UpdateLink and
 * UpdateListLinks, passing whether the item is new. Delete unlinks every related collection before
 * deleting the entity itself.
 */
using WellaNor.Repository;
using WellaNor.Web.Common.Models;
using WellaNor.AmazonWSModel;
using System.Linq;

namespace WellaNor.Web.Common.Repositories
{
    public class AmazonHostReservationRepository : BaseRepository<AmazonHostReservation, AmazonWSModelEntities>
    {
        public AmazonHostReservationRepository(IBusinessSession session)
            : base(session)
        {
        }

        public override IServerBackedCollection<AmazonHostReservation> GetAll()
        {
            RepositoryServiceQuery<AmazonHostReservation> repo = Context.AmazonHostReservations;
            return ServerBackedCollectionFactory.Create(repo)
                .Expand(ahr => ahr.KeyPairSelection)
                .Expand(ahr => ahr.KeyPair)
                .Expand(ahr => ahr.AvailabilityZones)
                .Expand(ahr => ahr.SecurityGroups)
                .Expand(ahr => ahr.Subnets)
                .Expand(ahr => ahr.ElasticLoadBalancers.First().AvailabilityZones);
        }

        public override AmazonHostReservation GetById(object id)
        {
            // Only a boxed int or int? is accepted. Any other id type, such as a long or a string,
            // returns null without a query.
            int? intId = id as int?;
            if (!intId.HasValue)
            {
                return null;
            }
            // The filter runs on the expanded query, so the result carries the same related
            // entities as GetAll.
            return GetAll().Filter(a => a.Id == intId.Value)
                .FirstOrDefault();

        }

        public override void Add(AmazonHostReservation item)
        {
            Context.AddToAmazonHostReservations(item);
            // Links are synced after the entity is added to the context, with isNew set to true.
            UpdateAmazonHostReservationLinks(item, true);
        }

        public override void Update(AmazonHostReservation item)
        {
            // The item is attached to the AmazonHostReservations set and marked updated before its
            // links are synced with isNew set to false.
            Context.AttachIfNeeded("AmazonHostReservations", item);
            Context.UpdateObject(item);
            UpdateAmazonHostReservationLinks(item, false);
        }

        public override void Delete(AmazonHostReservation item)
        {
            Context.AttachIfNeeded("AmazonHostReservations", item);

            // Each related object is attached before its link is deleted. All four collections are
            // unlinked before DeleteObject runs.
            foreach (var availabilityZone in item.AvailabilityZones)
            {
                Context.AttachIfNeeded("AvailabilityZones", availabilityZone);
                Context.DeleteLink(item, ahr => ahr.AvailabilityZones, availabilityZone);
            }

            foreach (var securityGroup in item.SecurityGroups)
            {
                Context.AttachIfNeeded("SecurityGroups", securityGroup);
                Context.DeleteLink(item, ahr => ahr.SecurityGroups, securityGroup);
            }

            foreach (var subnet in item.Subnets)
            {
                Context.AttachIfNeeded("Subnets", subnet);
                Context.DeleteLink(item, ahr => ahr.Subnets, subnet);
            }

            foreach (var elasticLoadBalancer in item.ElasticLoadBalancers)
            {
                Context.AttachIfNeeded("ElasticLoadBalancers", elasticLoadBalancer);
                Context.DeleteLink(item, ahr => ahr.ElasticLoadBalancers, elasticLoadBalancer);
            }

            Context.DeleteObject(item);
        }

        private void UpdateAmazonHostReservationLinks(AmazonHostReservation item, bool isNew)
        {
            // KeyPair is a single reference synced with UpdateLink. The four collections use
            // UpdateListLinks, matched by each related entity's Id.
            UpdateLink(item, r => r.KeyPair, item.KeyPair, "KeyPairs", isNew);
            UpdateListLinks(item, r => r.AvailabilityZones, item.AvailabilityZones, az => az.Id, "AvailabilityZones", isNew);
            UpdateListLinks(item, r => r.SecurityGroups, item.SecurityGroups, s => s.Id, "SecurityGroups", isNew);
            UpdateListLinks(item, r => r.Subnets, item.Subnets, s => s.Id, "Subnets", isNew);
            UpdateListLinks(item, r => r.ElasticLoadBalancers, item.ElasticLoadBalancers, e => e.Id, "ElasticLoadBalancers", isNew);
        }
    }
}
