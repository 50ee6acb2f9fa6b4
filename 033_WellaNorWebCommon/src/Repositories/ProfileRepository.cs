using System.Data.Services.Client;
using System.Linq;
using WellaNor.ProfileModel;
using WellaNor.Web.Common.Models;
using WellaNor.Repository;

namespace WellaNor.Web.Common.Repositories
{
    /// <summary>
    /// A class that represents an Profile repository for a Management Service.  It is an extension of the BaseRepository class
    /// </summary>
    public class ProfileRepository : BaseRepository<Profile, ProfileModelEntities>, IRepository<Profile>
    {
        public ProfileRepository(IBusinessSession session)
            : base( session )
        {
            // With this flag a missing resource comes back as an empty result rather than an
            // exception, so lookups return null.
            Context.IgnoreResourceNotFoundException = true;
        }

        /// <summary>
        /// Returns a query collection for all Profile objects
        /// </summary>
        /// <returns>An IServerBackedCollection of type Profile</returns>
        public override IServerBackedCollection<Profile> GetAll()
        {
            var all = Context.Profiles;
            return ServerBackedCollectionFactory.Create( all ).Expand( p => p.ProfileData );
        }

        /// <summary>
        /// Returns a Profile given its unique ID
        /// </summary>
        /// <returns>A Profile object</returns>
        public override Profile GetById(object id)
        {
            var intId = id as int?;

            return !intId.HasValue ? null : GetAll().Expand( p => p.ProfileData ).Filter( p => p.Id == intId.Value ).FirstOrDefault();
        }

        /// <summary>
        /// Overwrites the object entity Add method, and calls InsertOrUpdate method
        /// </summary>
        public override void Add(Profile item)
        {
            InsertOrUpdate(item);
        }

        /// <summary>
        /// Overwrites the parent object Update method, and calls InsertOrUpdate method
        /// </summary>
        public override void Update(Profile item)
        {
            InsertOrUpdate(item);
        }

        /// <summary>
        /// Overwrites the base class method because the ProfileModel client APIs are different
        /// </summary>
        public override void Delete(Profile item)
        {
            Context.DeleteObject(item);
        }

        /// <summary>
        /// Private method to determine whether the Profile is new or updated, and uses appropriate client
        /// APIs to determine insert versus update SQL statement.  Also handles parent/child links that include additional SQL where needed.
        /// </summary>
        private void InsertOrUpdate(Profile profile)
        {
            // An Id of 0 means the record has not been saved yet; the service assigns the key.
            if (profile.Id == 0)
            {
                Context.AddToProfiles(profile);

                if (profile.ProfileData != null)
                {
                    foreach (var profileData in profile.ProfileData)
                    {
                        // Each child is added to its own entity set before AddLink, so the context
                        // knows it as new rather than as an existing record.
                        Context.AddToProfileDatas(profileData);
                        Context.AddLink(profile, p => p.ProfileData, profileData);
                    }
                }
            }
            else
            {
                // The profile is attached first when needed because UpdateObject requires a
                // tracked entity.
                Context.AttachIfNeeded( "Profiles", profile );
                Context.UpdateObject(profile);
                if (profile.ProfileData != null)
                {
                    foreach (var profileData in profile.ProfileData)
                    {
                        // Each child is routed by its own Id, so new data rows can be added during
                        // an update; children missing from the list are not deleted.
                        if (profileData.Id == 0)
                        {
                            // its new
                            Context.AddToProfileDatas(profileData);
                            Context.AddLink(profile, p => p.ProfileData, profileData);
                        }
                        else
                        {
                            // its updated
                            Context.AttachIfNeeded( "ProfileDatas", profileData );
                            Context.UpdateObject(profileData);
                        }
                    }
                }
            }

        }
    }

}
