using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;

namespace EvteTo.SSOAuthentication
{
    /// <summary>
    /// JWT handler for Horizon bearer tokens: the "prn" claim (user@tenant) names the user.
    /// </summary>
    public class EvteToJwtSecurityTokenHandler : JwtSecurityTokenHandler
    {
        public EvteToJwtSecurityTokenHandler()
        {
            this.InboundClaimTypeMap["prn"] = ClaimTypes.Name;
        }
    }
}
