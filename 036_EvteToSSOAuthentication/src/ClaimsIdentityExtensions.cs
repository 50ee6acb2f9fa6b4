/*
 * Reads claims from an identity: a boolean solution-user flag, the tenant and the list of group
 * names. Each IIdentity overload casts to ClaimsIdentity and returns false, null or an empty list
 * when the identity is not a ClaimsIdentity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;

namespace EvteTo.SSOAuthentication
{
    public static class ClaimsIdentityExtensions
    {
        public static bool IsSolutionUser(this ClaimsIdentity claimsId)
        {
            // TryParse writes false when it fails, so a missing claim or a value such as "yes"
            // gives false, while "True" or "TRUE" give true because parsing ignores case.
            bool isSolutionUser = false;
            var claim = claimsId.FindFirst("http://evteto.com/schemas/attr-names/2011/07/isSolution");
            if (claim != null && Boolean.TryParse(claim.Value, out isSolutionUser))
            {
                return isSolutionUser;
            }
            return isSolutionUser;
        }

        public static bool IsSolutionUser(this IIdentity genericId)
        {
            // A null identity also makes the cast null, so this returns false instead of throwing.
            var claimsId = genericId as ClaimsIdentity;
            return claimsId == null ? false : claimsId.IsSolutionUser();
        }

        public static string Tenant(this ClaimsIdentity claimsId)
        {
            // Only the first matching claim is read and any later tenant claims are ignored; null
            // means the identity has no tenant claim.
            var claim = claimsId.FindFirst(Constants.TenantClaimType);
            if (claim != null)
            {
                return claim.Value;
            }
            return null;
        }

        public static string Tenant(this IIdentity genericId)
        {
            var claimsId = genericId as ClaimsIdentity;
            if (claimsId != null)
            {
                return claimsId.Tenant();
            }
            return null;
        }

        public static IList<string> FindGroups(this ClaimsIdentity claimsId)
        {
            // Keeps the value of every group claim in claim order, duplicates included; an
            // identity with no such claims gives an empty list, not null.
            return claimsId.FindAll("http://rsa.com/schemas/attr-names/2009/01/GroupIdentity").Select(c => c.Value).ToList();
        }

        public static IList<string> FindGroups(this IIdentity genericId)
        {
            var claimsId = genericId as ClaimsIdentity;
            if (claimsId != null)
            {
                return claimsId.FindGroups();
            }
            else
            {
                return new List<string>();
            }
        }
    }
}
