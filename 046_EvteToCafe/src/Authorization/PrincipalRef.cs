using System;
using System.Globalization;
using Newtonsoft.Json;

namespace EvteTo.Cafe.Authorization
{
    /// <summary>
    /// Splits a principal into name and domain; PrincipalId joins them back as "name@domain".
    /// </summary>
    public class PrincipalRef
    {
        /// <summary>
        /// The bare name of this principal.
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// The domain where this principal is found.
        /// </summary>
        [JsonProperty(PropertyName = "domain")]
        public string Domain { get; set; }

        [JsonIgnore]
        public string PrincipalId
        {
            get { return FormPrincipalId(Name, Domain); }
        }

        /// <summary>
        /// With no explicit tenant, the principal string itself is the fallback domain, so "bob"
        /// parses to name "bob", domain "bob".
        /// </summary>
        public static PrincipalRef Parse(string principal)
        {
            return Parse(principal, principal);
        }

        /// <summary>
        /// Parses a principal reference or Id into a principal name and domain. The id first attempts to split based on \ - if that fails, attempts to split based on @ - If there is no split character the entire principal is the name and the domain is the default tenant.
        /// </summary>
        public static PrincipalRef Parse(string tenantId, string principal)
        {
            // Without a separator, the whole string is the name and the tenant id is the domain.
            string domain = tenantId;
            string name = principal;

            // Backslash form wins over "@", so "corp\bob@x" gives domain "corp" and name "bob@x".
            int index = principal.IndexOf(@"\", StringComparison.OrdinalIgnoreCase);
            if (index != -1)
            {
                domain = principal.Substring(0, index);
                // An empty prefix, as in "\bob", falls back to the tenant id.
                if (string.IsNullOrWhiteSpace(domain))
                {
                    domain = tenantId;
                }
                name = principal.Substring(index + 1);
            }
            else
            {
                // The last "@" is used, so "a@b@corp" gives name "a@b" and domain "corp".
                index = principal.LastIndexOf("@", StringComparison.OrdinalIgnoreCase);
                if (index != -1)
                {
                    domain = principal.Substring(index + 1);
                    // A trailing "@" leaves an empty domain, which falls back to the tenant id.
                    if (string.IsNullOrWhiteSpace(domain))
                    {
                        domain = tenantId;
                    }
                    name = principal.Substring(0, index);
                }
            }

            return new PrincipalRef {Domain = domain, Name = name };
        }

        /// <summary>
        /// The inverse of the "@" form of Parse, e.g. "bob" and "corp" give "bob@corp".
        /// </summary>
        public static string FormPrincipalId(string name, string domain)
        {
            return name + "@" + domain;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "PRINCIPALREF: Name: {0}, Domain: {1}", Name, Domain);
        }
    }
}
