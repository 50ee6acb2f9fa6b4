using System;
using WellaNor.ManagementModel;
using WellaNor.Repository;

namespace WellaNor.Web.Common.Repositories
{
    /// <summary>
    /// A class that represents a GlobalProfile repository for a Management Service.  It is an extension of the BaseRepository class
    /// </summary>
    public class GlobalProfileRepository : BaseRepository<GlobalProfile, ManagementModelEntities>, IRepository<GlobalProfile>
    {
        public GlobalProfileRepository(IBusinessSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Returns a GlobalProfile given its id
        /// </summary>
        /// <param name="id">The id of the GlobalProfile</param>
        /// <returns>The GlobalProfile as a GlobalProfile type</returns>
        public override GlobalProfile GetById(object id)
        {
            var guidId = id as Guid?;

            // The profile's properties and the templates that use it are expanded so callers get
            // the children that UpdateProfileLinks works on.
            return (!guidId.HasValue) ? null :
                GetAll()
                .Expand( gp => gp.GlobalProfileProperties )
                .Expand( gp => gp.VirtualMachineTemplates )
                .Filter( gp => gp.GlobalProfileID == guidId.Value )
                .FirstOrDefault();
        }

        public override void Add( GlobalProfile item )
        {
            Context.AddToGlobalProfiles( item );
            // The profile is added to the context first so that its child properties can be linked
            // to it.
            UpdateProfileLinks( item, true );
        }

        public override void Update( GlobalProfile item )
        {
             // The profile is attached first when needed because UpdateObject requires a tracked
             // entity.
             Context.AttachIfNeeded( "GlobalProfiles", item );
             Context.UpdateObject( item );
             UpdateProfileLinks( item, false );
        }

        private void UpdateProfileLinks( GlobalProfile profile, bool isNew )
        {
            // Children are keyed by Id; the p.Id = 0 setter resets the key of a child being
            // inserted, and the GlobalProfile back-reference and entity set name let
            // UpdateChildList link each property to this profile.
            UpdateChildList(profile,
                            g => g.GlobalProfileProperties,
                            profile.GlobalProfileProperties,
                            p => p.Id,
                            p => p.Id = 0,
                            p => p.GlobalProfile,
                            "GlobalProfileProperties",
                            isNew
            );
        }
    }
}
