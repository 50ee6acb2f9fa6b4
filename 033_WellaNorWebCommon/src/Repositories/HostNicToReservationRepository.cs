/*
 * Reads HostNicToReservation records from the management model context, each with its HostNic
 * expanded, and looks one up by Guid through the same query.
 */
using System;
using System.Data.Services.Client;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;
using WellaNor.Repository;

namespace WellaNor.Web.Common.Repositories
{
    public class HostNicToReservationRepository : BaseRepository<HostNicToReservation, ManagementModelEntities>, IRepository<HostNicToReservation>
    {
        public HostNicToReservationRepository( IBusinessSession session )
            : base( session )
        {
        }

        public override IServerBackedCollection<HostNicToReservation> GetAll()
        {
            var all = this.Context.HostNicToReservations;
            return ServerBackedCollectionFactory.Create( all ).Expand( hnr => hnr.HostNic );
        }

        public override HostNicToReservation GetById( object id )
        {
            var guidId = id as Guid?;

            // The lookup keys on HostNicID rather than on a separate record id, so if several rows
            // share one HostNicID only the first match is returned; a non-Guid id returns null.
            return (!guidId.HasValue) ? null :
                GetAll().Filter( h => h.HostNicID == guidId.Value )
                .FirstOrDefault();
        }

    }
}
