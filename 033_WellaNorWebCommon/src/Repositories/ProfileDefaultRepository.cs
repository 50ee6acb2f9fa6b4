using System.Data.Services.Client;
using System.Linq;
using WellaNor.ProfileModel;
using WellaNor.Web.Common.Models;
using WellaNor.Repository;

namespace WellaNor.Web.Common.Repositories
{
    /// <summary>
    /// A class that represents an ProfileDefault repository for a Management Service.  It is an extension of the BaseRepository class
    /// </summary>
    public class ProfileDefaultRepository : BaseRepository<ProfileDefault, ProfileModelEntities>, IRepository<ProfileDefault>
    {
        public ProfileDefaultRepository(IBusinessSession session)
            : base(session)
        {
            // With this flag a missing resource comes back as an empty result rather than an
            // exception, so lookups return null.
            Context.IgnoreResourceNotFoundException = true;
        }

        /// <summary>
        /// Returns a query collection for all ProfileDefault objects
        /// </summary>
        /// <returns>An IServerBackedCollection of type ProfileDefault</returns>
        public override IServerBackedCollection<ProfileDefault> GetAll()
        {
            var all = Context.ProfileDefaults;
            return ServerBackedCollectionFactory.Create(all).Expand( p => p.ProfileDataDefaults );
        }

        /// <summary>
        /// Returns a ProfileDefault given its unique ID
        /// </summary>
        /// <returns>A ProfileDefault object</returns>
        public override ProfileDefault GetById(object id)
        {
            var intId = id as int?;

            // ProfileDataDefaults is already expanded by GetAll, so this second Expand repeats it.
            return !intId.HasValue ? null : GetAll().Expand( p => p.ProfileDataDefaults ).Filter( p => p.Id == intId.Value ).FirstOrDefault();
        }

        /// <summary>
        /// Overwrites the object entity Add method, and calls InsertOrUpdate method
        /// </summary>
        public override void Add(ProfileDefault item)
        {
            // Add and Update share one path, and an Id of 0 marks the record as new.
            InsertOrUpdate(item);
        }

        /// <summary>
        /// Overwrites the parent object Update method, and calls InsertOrUpdate method
        /// </summary>
        public override void Update(ProfileDefault item)
        {
            InsertOrUpdate(item);
        }

        /// <summary>
        /// Overwrites the base class method because the ProfileModel client APIs are different
        /// </summary>
        public override void Delete(ProfileDefault item)
        {
            // The item is not attached here, so it must already be tracked by this context.
            Context.DeleteObject(item);
        }

        /// <summary>
        /// Private method to determine whether the ProfileDefault is new or updated, and uses appropriate client
        /// APIs to determine insert versus update SQL statement.  Also handles parent/child links that include additional SQL where needed.
        /// </summary>
        private void InsertOrUpdate(ProfileDefault profileDefault)
        {
            // An Id of 0 means the record has not been saved yet; the service assigns the key.
            if (profileDefault.Id == 0)
            {
                Context.AddToProfileDefaults(profileDefault);

                // A null child list is skipped and treated the same as an empty one.
                if (profileDefault.ProfileDataDefaults != null)
                {
                    foreach (var profileDataDefault in profileDefault.ProfileDataDefaults)
                    {
                        // Each child is added to its own entity set before AddLink, so the context
                        // knows it as new rather than as an existing record.
                        Context.AddToProfileDataDefaults(profileDataDefault);
                        Context.AddLink(profileDefault, p => p.ProfileDataDefaults, profileDataDefault);
                    }
                }
            }
            else
            {
                // The parent is not attached here before UpdateObject, so it must already be
                // tracked by this context.
                Context.UpdateObject(profileDefault);
                if (profileDefault.ProfileDataDefaults != null)
                {
                    // Children are only updated here; a child with Id 0 is not inserted, and
                    // children removed from the list are not deleted.
                    foreach (var profileDataDefault in profileDefault.ProfileDataDefaults)
                    {
                        Context.AttachIfNeeded( "ProfileDataDefaults", profileDataDefault );
                        Context.UpdateObject(profileDataDefault);
                    }
                }
            }

        }
    }
}
