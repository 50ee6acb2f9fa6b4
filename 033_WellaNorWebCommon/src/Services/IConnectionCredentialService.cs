/*
 * Fetches a connection credential by nullable id and deletes one by id.
 */
using System;

namespace WellaNor.Web.Common.Services
{
    public interface IConnectionCredentialService
    {
        WellaNor.ManagementModel.ConnectionCredential GetConnectionCredential(Guid? credentialId);

        void DeleteConnectionCredential(Guid credentialId);
    }
}
