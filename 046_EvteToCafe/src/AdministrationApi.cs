/*
 * Plain JSON data shapes for a login exchange: Login carries credentials out, UserSession and
 * UserAccess hold what comes back, and JwkPublicKey describes a key. Newtonsoft.Json maps each
 * property through its JsonProperty name, so the C# names can change without changing the wire
 * format.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace EvteTo.Cafe
{
    [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Login")]
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Login types")]
    public class Login
    {
        /// <summary>
        /// Both values are serialized as given, and nothing here checks or encodes them.
        /// </summary>
        [JsonProperty(PropertyName = "username")]
        public string UserName { get; set; }

        [JsonProperty(PropertyName = "password")]
        public string Password { get; set; }
    }

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Login types")]
    public class UserSession
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "sessionToken")]
        public string SessionToken { get; set; }

        /// <summary>
        /// If the response has no "admin" key, the property keeps its default of false.
        /// </summary>
        [JsonProperty(PropertyName = "admin")]
        public bool IsAdmin { get; set; }
    }

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Login types")]
    public class UserAccess
    {
        /// <summary>
        /// These snake_case keys match the field names of an OAuth 2.0 token response.
        /// </summary>
        [JsonProperty(PropertyName = "access_token")]
        public string AccessToken { get; set; }

        [JsonProperty(PropertyName = "token_type")]
        public string TokenType { get; set; }

        [JsonProperty(PropertyName = "refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty(PropertyName = "scope")]
        public string Scope { get; set; }

        /// <summary>
        /// A missing "expires_in" key leaves this at 0.
        /// </summary>
        [JsonProperty(PropertyName = "expires_in")]
        public int ExpiresIn { get; set; }
    }

    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Jwk")]
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Login types")]
    public class JwkPublicKey
    {
        [JsonProperty(PropertyName = "alg")]
        public string Algorithm { get; set; }

        /// <summary>
        /// The wire keys are "mod" and "exp", and here "exp" is the exponent, not an expiry time.
        /// </summary>
        [JsonProperty(PropertyName = "mod")]
        public string Modulus { get; set; }

        [JsonProperty(PropertyName = "exp")]
        public string Exponent { get; set; }

        [JsonProperty(PropertyName = "kid")]
        public string KeyId { get; set; }
    }
}
