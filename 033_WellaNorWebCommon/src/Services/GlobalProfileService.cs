/*
 * Manages global profiles: listing, loading, creating, updating and deleting them through a
 * business session opened for each call. Before saving, a profile must exist and its name must not
 * be used by another profile. A profile cannot be deleted while templates still use it. It can
 * also take properties from an enabled property set, whose XML is read into new profile properties
 * with ids after the highest existing id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Repositories;
using WellaNor.Web.Common.Resources;
using System.Xml;

namespace WellaNor.Web.Common.Services
{
    public class GlobalProfileService : IGlobalProfileService
    {
        #region Constructors and Properties

        public GlobalProfileService(IBusinessSessionFactory sessionFactory)
        {
            SessionFactory = sessionFactory;
        }

        /// <summary>
        /// Each call opens a fresh session; none is shared between methods.
        /// </summary>
        protected IBusinessSessionFactory SessionFactory { get; set; }

        #endregion

        #region API

        public virtual IServerBackedCollection<GlobalProfile> GetAllGlobalProfiles()
        {
            IBusinessSession session = SessionFactory.CreateSession();
            return session.GetRepository<GlobalProfile>().GetAll();
        }

        public virtual GlobalProfile GetGlobalProfile(Guid? profileId)
        {
            // A null id gives a new, unsaved profile with a fresh GUID; otherwise it is looked up,
            // and an unknown id yields whatever GetById returns.
            return profileId == null
                       ? new GlobalProfile { GlobalProfileID = Guid.NewGuid() }
                       : SessionFactory.CreateSession().GetRepository<GlobalProfile>().GetById(profileId);
        }

        public virtual void CreateGlobalProfile(GlobalProfile globalProfile)
        {
            // Validation opens its own session to check name uniqueness before this session is
            // created.
            ValidateGlobalProfile(globalProfile);

            IBusinessSession session = SessionFactory.CreateSession();
            session.GetRepository<GlobalProfile>().Add(globalProfile);
            session.Save();
        }

        public virtual void UpdateGlobalProfile(GlobalProfile globalProfile)
        {
            ValidateGlobalProfile(globalProfile);

            IBusinessSession session = SessionFactory.CreateSession();
            session.GetRepository<GlobalProfile>().Update(globalProfile);
            session.Save();
        }

        public virtual void DeleteGlobalProfile(Guid profileId)
        {
            // A Guid argument always has a value, so this is a lookup and never the new-profile
            // branch.
            var profile = GetGlobalProfile(profileId);
            ValidateDeleteGlobalProfile(profile);

            IBusinessSession session = SessionFactory.CreateSession();
            session.GetRepository<GlobalProfile>().Delete(profile);
            session.Save();
        }

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public virtual IEnumerable<PropertySetXml> GetAvailablePropertySets()
        {
            IBusinessSession session = SessionFactory.CreateSession();
            // Only enabled property sets, ordered by SetName.
            return session.GetRepository<PropertySetXml>()
                .GetAll()
                .Filter(ps => ps.IsEnabled == true)
                .Sort(ps => ps.SetName)
                .ToList();
        }

        /// <summary>
        /// Merges a property set's custom properties into the profile in memory; nothing is saved
        /// here.
        /// </summary>
        public virtual void LoadPropertiesFromPropertySet(GlobalProfile profile, PropertySetXml propertySet)
        {
            var newProperties = new List<GlobalProfileProperty>();
            var errors = new List<string>();
            ICollection<GlobalProfileProperty> profileProperties = profile.GlobalProfileProperties;
            // Creates the collection when it is missing so the checks and additions below have a
            // list to work on.
            if (profileProperties == null)
            {
                profile.GlobalProfileProperties = new System.Collections.ObjectModel.Collection<GlobalProfileProperty>();
                profileProperties = profile.GlobalProfileProperties;
            }
            using (TextReader reader = new StringReader(propertySet.Xml))
            {
                var doc = (Doc)new XmlSerializer(typeof(Doc)).Deserialize(XmlReader.Create(reader));
                // Ids continue after the current maximum. For example, existing ids 2 and 5 give
                // new properties ids 6, 7 and so on; an empty profile starts at 1.
                int id = profileProperties == null || profileProperties.Count == 0
                             ? 1
                             : profileProperties.Select(p => p.Id).Max() + 1;

                foreach (DocProperty newProperty in doc.CustomProperties)
                {
                    // A name repeated within the property set keeps its first occurrence, and each
                    // later one adds an error.
                    if (newProperties.Where(ep => ep.PropertyName == newProperty.Name).FirstOrDefault() != null)
                    {
                        errors.Add(string.Format(CultureInfo.CurrentCulture, ValidationMessages.PropertySetDuplicateProperty, newProperty.Name));
                    }
                    else if (profileProperties.Where(ep => ep.PropertyName == newProperty.Name).FirstOrDefault() != null)
                    {
                        // Names already present on the profile are not overwritten and are
                        // reported instead.
                        errors.Add(string.Format(CultureInfo.CurrentCulture, ValidationMessages.PropertySetAlreadyDefined, newProperty.Name));
                    }
                    else
                    {
                        // The id increments only for properties that are accepted, so rejected
                        // entries leave no gaps.
                        var p = new GlobalProfileProperty
                        {
                            Id = id++,
                            PropertyName = newProperty.Name,
                            PropertyValue = newProperty.DefaultValue,
                            IsEncrypted = newProperty.Encrypted,
                            IsRuntime = newProperty.PromptUser
                        };
                        newProperties.Add(p);

                    }
                }
                // Accepted properties are added even when errors were found. The profile keeps
                // them after the exception below is thrown.
                newProperties.ForEach(p => profileProperties.Add(p));
                
                if (errors.Any())
                {
                    // All duplicate and already-defined errors are reported together in one
                    // exception.
                    throw new ServiceValidationException() { ValidationErrors = errors };
                }
            }
        }
        #endregion

        #region Validations

        private static void ValidateGlobalProfileExists(GlobalProfile globalProfile)
        {
            if (globalProfile == null)
            {
                var errors = new[] { ValidationMessages.CannotFindGlobalProfile };
                throw new ServiceValidationException { ValidationErrors = errors };
            }
        }

        private static void ValidateDeleteGlobalProfile(GlobalProfile globalProfile)
        {
            ValidateGlobalProfileExists(globalProfile);

            // Can't delete profiles that are in use by templates
            if (globalProfile.VirtualMachineTemplates != null)
            {
                // Any template still using the profile blocks deletion; the message includes the
                // profile name and the count.
                int inUse = globalProfile.VirtualMachineTemplates.Count;
                if (inUse > 0)
                {
                    var errors = new[] { string.Format(CultureInfo.CurrentCulture, ValidationMessages.ErrorDeletingGlobalProfile, globalProfile.ProfileName, inUse) };
                    throw new ServiceValidationException { ValidationErrors = errors };
                }
            }
        }

        private void ValidateGlobalProfile(GlobalProfile globalProfile)
        {
            ValidateGlobalProfileExists(globalProfile);

            // Name must be unique
            IBusinessSession session = SessionFactory.CreateSession();
            // Another profile with the same name but a different id is a conflict, so saving a
            // profile under its own name passes.
            var profile = session.GetRepository<GlobalProfile>()
                .GetAll()
                .Filter(p => p.ProfileName == globalProfile.ProfileName && p.GlobalProfileID != globalProfile.GlobalProfileID)
                .FirstOrDefault();
            if (profile != null)
            {
                var errors = new[] { Web.Common.Resources.ValidationMessages.NameAlreadyInUse };
                throw new ServiceValidationException { ValidationErrors = errors };
            }
        }

        #endregion
    }
}
