/*
 * Manages stored connection credentials through a fresh business session per operation: listing,
 * loading, creating, updating and deleting them. Create and Update both pass through
 * ValidateAndPrepareCredential first, which rejects a null credential or a name already used by
 * another credential and then scrambles the password before the repository write and Save.
 * Validation failures surface as ServiceValidationException carrying resource messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Repositories;
using WellaNor.Repository;
using System.Globalization;
using WellaNor.Web.Common.Resources;

namespace WellaNor.Web.Common.Services
{
    public class ConnectionCredentialService : IConnectionCredentialService
    {
        public ConnectionCredentialService(IBusinessSessionFactory sessionFactory)
        {
            SessionFactory = sessionFactory;
        }

        protected IBusinessSessionFactory SessionFactory { get; set; }

        public virtual IServerBackedCollection<ConnectionCredential> GetAllConnectionCredentials(string endpointType)
        {
            var session = SessionFactory.CreateSession();
            var credentials = session.GetRepository<ConnectionCredential>().GetAll();            

            // For these listed endpoint type names the credential whose ID is
            // ConnectionCredential.IntegratedGuid is filtered out; any other, null or empty type
            // gets every credential.
            var reserved = new List<string>  { "AmazonEC2", "CiscoUcs", "CitrixXen", "DellIdrac", "HpIlo", "HyperV", "NetAppOnTapp" };
            if (!string.IsNullOrEmpty(endpointType) && reserved.Contains(endpointType))
            {
                return credentials.Filter(c => c.CredentialID != ConnectionCredential.IntegratedGuid);
            }

            return credentials;
        }

        public virtual ConnectionCredential GetConnectionCredential(Guid? credentialId)
        {
            // With no ID a new, unsaved credential with a fresh Guid is returned instead of a
            // lookup, giving callers an object to fill in.
            if (!credentialId.HasValue)
            {
                return new ConnectionCredential { CredentialID = Guid.NewGuid() };
            }
            var session = SessionFactory.CreateSession();
            return session.GetRepository<ConnectionCredential>().GetById(credentialId);
        }

        public virtual void CreateConnectionCredential(ConnectionCredential credential)
        {
            ValidateAndPrepareCredential(credential);
            var session = SessionFactory.CreateSession();
            session.GetRepository<ConnectionCredential>().Add(credential);
            session.Save();
        }

        public virtual void UpdateConnectionCredential(ConnectionCredential credential)
        {
            ValidateAndPrepareCredential(credential);
            var session = SessionFactory.CreateSession();
            session.GetRepository<ConnectionCredential>().Update(credential);
            session.Save();
        }

        public virtual void DeleteConnectionCredential(Guid credentialId)
        {
            // An ID that matches nothing makes this null, and the delete then does nothing instead
            // of throwing.
            var credential = GetConnectionCredential(credentialId);
            if (credential != null)
            {
                var endpointCount = credential.ManagementEndpoints.Count;
                // A credential still used by management endpoints is not deleted; the error
                // message is formatted with the number of those endpoints, for example 2.
                if (endpointCount > 0)
                {
                    throw new ServiceValidationException { ValidationErrors = new[] { string.Format(CultureInfo.CurrentCulture, ValidationMessages.CannotDeleteCredential, endpointCount) } };
                }
                var session = SessionFactory.CreateSession();
                session.GetRepository<ConnectionCredential>().Delete(credential);
                session.Save();
            }
        }

        private static void ValidateCredentialExists(ConnectionCredential credential)
        {
            if (credential == null)
            {
                throw new ServiceValidationException { ValidationErrors = new[] { ValidationMessages.CannotFindCredential } };
            }
        }

        private void ValidateAndPrepareCredential(ConnectionCredential credential)
        {
            ValidateCredentialExists(credential);
            var session = SessionFactory.CreateSession();
            // The name check excludes the credential's own ID, so updating a credential without
            // renaming it passes, while a second credential with the same name is rejected.
            var repeatCredential =
                session.GetRepository<ConnectionCredential>().GetAll().Filter(
                    c =>
                    c.CredentialName == credential.CredentialName &&
                    c.CredentialID != credential.CredentialID).FirstOrDefault();
            if (repeatCredential != null)
            {
                throw new ServiceValidationException { ValidationErrors = new[] { ValidationMessages.NameAlreadyInUse } };
            }
            // The password is scrambled only after validation passes, so a rejected credential
            // keeps its password as given.
            credential.Password = ScramblerHelpersClient.Scramble(credential.Password);
        }
    }
}
