using System;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// Handles connection credentials by id.
    /// </summary>
    public interface IConnectionCredentialService
    {
        /// <summary>
        /// The credential is addressed by id only.
        /// </summary>
        void DeleteConnectionCredential(Guid credentialId);
    }
}
