namespace WellaNor.Web.Common.Services {
    using System;
    using System.Linq;
    using System.Globalization;
    using WellaNor.Web.Common;
    using WellaNor.Web.Common.Repositories;
    using WellaNor.Web.Common.Models;
    using WellaNor.Web.Common.Resources;
    using WellaNor.ManagementModel;

    /// <summary>
    /// Service used by the controller to access data, validate business rules, and save data.
    /// </summary>
    public class HostNamePrefixService : IHostNamePrefixService {

        /// <summary>
        /// Initialises create with dependcy injection.
        /// </summary>
        public HostNamePrefixService(IBusinessSessionFactory sessionFactory) {
            SessionFactory = sessionFactory;
        }
        protected IBusinessSessionFactory SessionFactory { get; set; }

        /// <summary>
        /// Get all PrefixItems.
        /// </summary>
        public virtual IServerBackedCollection<HostNamePrefix> GetAllHostNamePrefixes() {
            using (var session = SessionFactory.CreateSession()) {
                return session.GetRepository<HostNamePrefix>().GetAll();
            }
        }

        /// <summary>
        /// Gets the specifed item to add/update.
        /// If the id is null, return an empty item.
        /// </summary>
        public virtual HostNamePrefix GetHostNamePrefix(Guid? prefixId) {
            // A null id yields a new, unsaved prefix with a fresh id, so the create form always
            // has a key and the uniqueness check can exclude the prefix's own record by id.
            if (prefixId == null) return new HostNamePrefix { HostnamePrefixID = Guid.NewGuid() };
            using (var session = SessionFactory.CreateSession()) {
                return session.GetRepository<HostNamePrefix>().GetById(prefixId);
            }
        }

        /// <summary>
        /// Create a new HostnamePrefix
        /// </summary>
        public virtual void CreateHostNamePrefix(HostNamePrefix prefix) {
            // Validation runs before the session opens, so a duplicate name never reaches Add.
            ValidatePrefix(prefix);
            using (var session = SessionFactory.CreateSession()) {
                session.GetRepository<HostNamePrefix>().Add(prefix);
                session.Save();
            }
        }
        
        /// <summary>
        /// Updates the HostnamePrefix in the data source
        /// </summary>
        public virtual void UpdateHostNamePrefix(HostNamePrefix prefix) {
            // Updates follow the same uniqueness rules as creates.
            ValidatePrefix(prefix);
            using (var session = SessionFactory.CreateSession()) {
                session.GetRepository<HostNamePrefix>().Update(prefix);
                session.Save();
            }
        }

        /// <summary>
        /// Deletes the HostNamePrefix in the data source
        /// </summary>
        public virtual void DeleteHostNamePrefix(Guid prefixId) {
            // This loads the prefix in a separate session before validating. A missing id gives
            // null, which the existence check turns into CannotFindPrefix instead of a failure
            // inside Delete.
            var prefix = GetHostNamePrefix(prefixId);
            ValidateDeletePrefix(prefix);
            using (var session = SessionFactory.CreateSession()) {
                session.GetRepository<HostNamePrefix>().Delete(prefix);
                session.Save();
            }
        }

        /// <summary>
        /// Verifies that the prefix exists to be operated on.
        /// </summary>
        private static void ValidatePrefixExists(HostNamePrefix prefix) {
            if (prefix == null) {
                throw new ServiceValidationException {
                    ValidationErrors = new[] { ValidationMessages.CannotFindPrefix }
                };
            }
        }

        /// <summary>
        /// Ensures that the HostnamePrefix name is unique and that the next machine number is valid.
        /// </summary>
        private void ValidatePrefix(HostNamePrefix prefix) {
            // This runs first, so a null prefix raises a validation error before any property is
            // read.
            ValidatePrefixExists(prefix);
            using (var session = SessionFactory.CreateSession()) {
                var otherPrefix =
                    session.GetRepository<HostNamePrefix>().GetAll()
                    .Filter(p => p.MachinePrefix == prefix.MachinePrefix && p.HostnamePrefixID != prefix.HostnamePrefixID).FirstOrDefault();
                if (otherPrefix != null) {
                    throw new ServiceValidationException {
                        ValidationErrors = new[] { ValidationMessages.NameAlreadyInUse }
                    };
                }
                // The next number must fit in the prefix's number of digits (at most 999 for 3).
                if (prefix.NextMachineNo > Math.Pow(10, prefix.MachineNumberLength) - 1) {
                    throw new ServiceValidationException {
                        ValidationErrors = new[] { ValidationMessages.NextMachineNumberToBig }
                    };
                }
            }
        }

        /// <summary>
        /// Ensures that the HostNamePrefix name is not being used by a Provisioning Group.
        /// </summary>
        private void ValidateDeletePrefix(HostNamePrefix prefix) {
            ValidatePrefixExists(prefix);
            using (var session = SessionFactory.CreateSession()) {
                var pgUsingHostNamePrefix =
                    session.GetRepository<ProvisioningGroup>().GetAll()
                        .Filter(pg => pg.HostNamePrefix.HostnamePrefixID == prefix.HostnamePrefixID);
                // TotalCount is read only after RefreshCount, so the count comes from the data
                // source rather than from whatever is already loaded.
                pgUsingHostNamePrefix.RefreshCount();
                var pgCount = pgUsingHostNamePrefix.TotalCount;
                // The count goes into the message, so the user sees how many provisioning groups
                // still use this prefix. For example, 3 groups give a message naming 3.
                if (pgCount > 0) {
                    throw new ServiceValidationException() {
                        ValidationErrors =
                            new string[] { string.Format(CultureInfo.CurrentCulture, ValidationMessages.CannotDeleteMachinePrefix, pgCount) }
                    };
                }
            }
        }
    }
}
