using System.Diagnostics.CodeAnalysis;

namespace EvteTo.Cafe
{
    /// <summary>
    /// Create for the SSOAdminClient custom class.
    /// This interface allows us to mock the ISSOAdminClient.
    /// </summary>
    public interface ISSOAdminClient
    {
        /// <summary>
        /// Removes a local principal by its name.
        /// </summary>
        void DeleteLocalPrincipal(string principalName);

        /// <summary>
        /// The name Login is kept so it matches the existing client call.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Login", Justification = "Type matches existing RaldaVikServiceClient call.")]
        void Login();
    }
}
