#pragma warning disable 1591

namespace WellaNor.ProfileModel
{
    using System;
    using System.Data.Services;
    using System.Data.Services.Client;
    using System.Data.Services.Common;
    using WellaNor.Repository;
    
    /// <summary>
    /// There are no comments for ProfileModelEntities in the schema.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository.Reposvcutil", "5.2.0.0")]
    public class ProfileModelEntities : WellaNor.Repository.RepositoryServiceContext
    {
        public const string ProfileModelEntitiesApplicationName = "Profile";
        public const string ManageProfileTaskName = "Manage Profile";
        public const string ManageProfileDefaultsTaskName = "Manage Profile Defaults";
        public const string ProfilesEntitySetName = "Profiles";
        public const string ProfileDatasEntitySetName = "ProfileDatas";
        public const string ProfileDefaultsEntitySetName = "ProfileDefaults";
        public const string ProfileDataDefaultsEntitySetName = "ProfileDataDefaults";
        public ProfileModelEntities(System.Uri serviceRoot) : 
                base(serviceRoot)
        {
        }
        /// <summary>
        /// There are no comments for Profiles in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<Profile> Profiles
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<Profile>(this, "Profiles");
            }
        }
        /// <summary>
        /// There are no comments for Profiles in the schema.
        /// </summary>
        public void AddToProfiles(Profile value)
        {
            this.AddObject("Profiles", value);
        }
        /// <summary>
        /// There are no comments for ProfileDatas in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<ProfileData> ProfileDatas
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<ProfileData>(this, "ProfileDatas");
            }
        }
        /// <summary>
        /// There are no comments for ProfileDatas in the schema.
        /// </summary>
        public void AddToProfileDatas(ProfileData value)
        {
            this.AddObject("ProfileDatas", value);
        }
        /// <summary>
        /// There are no comments for ProfileDefaults in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<ProfileDefault> ProfileDefaults
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<ProfileDefault>(this, "ProfileDefaults");
            }
        }
        /// <summary>
        /// There are no comments for ProfileDefaults in the schema.
        /// </summary>
        public void AddToProfileDefaults(ProfileDefault value)
        {
            this.AddObject("ProfileDefaults", value);
        }
        /// <summary>
        /// There are no comments for ProfileDataDefaults in the schema.
        /// </summary>
        public WellaNor.Repository.RepositoryServiceQuery<ProfileDataDefault> ProfileDataDefaults
        {
            get
            {
                return new WellaNor.Repository.RepositoryServiceQuery<ProfileDataDefault>(this, "ProfileDataDefaults");
            }
        }
        /// <summary>
        /// There are no comments for ProfileDataDefaults in the schema.
        /// </summary>
        public void AddToProfileDataDefaults(ProfileDataDefault value)
        {
            this.AddObject("ProfileDataDefaults", value);
        }
    }
}
#pragma warning restore 1591
