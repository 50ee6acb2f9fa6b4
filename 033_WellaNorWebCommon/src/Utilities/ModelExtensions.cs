/*
 * Stateless extension helpers for the web layer that parse strings into typed values, format
 * values for views, copy properties by reflection, root app-relative URLs and check e-mail
 * addresses. The parsers return null, or false for ToBoolean, instead of throwing on unreadable
 * text. No method calls another or shares a field, so they can be used in any order.
 */
using System;
using System.Data.Services.Client;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Resources;


namespace WellaNor.Web.Common.Utilities
{
    public static class ModelExtensions
    {
        /// <summary>
        /// Either part null gives null; otherwise the parts are joined with a pipe, so "Web" and
        /// "Deploy" give "Web|Deploy".
        /// </summary>
        public static string ToGroupScopedTaskName(this string groupName, string task)
        {
            if ((null == groupName) || (null == task))
            {
                return null;
            }

            return string.Format(CultureInfo.CurrentCulture, "{0}|{1}", groupName, task);
        }
        
        public static string ToYesNoFromBoolean(this bool value)
        {
            return value ? "Yes" : "No";
        }


        public static DateTime? ToDateTime(this string value)
        {
            if (null == value)
            {
                return null;
            }

            DateTime time;
            // TryParse reads the text with the current culture, so one string can parse
            // differently per culture; unreadable text gives null.
            bool result = DateTime.TryParse(value, out time);
            return result ? time : (DateTime?) null;
        }

        public static int? ToInt(this string value)
        {
            if (null == value)
            {
                return null;
            }

            int intValue;
            bool result = int.TryParse(value, out intValue);
            return result ? intValue : (int?) null;
        }

        public static bool ToBoolean(this string value)
        {
            bool boolValue;
            // Null, empty or unreadable text gives false; Boolean.TryParse ignores case and
            // surrounding white space.
            bool result = Boolean.TryParse(value, out boolValue);
            return result ? boolValue : false;
        }

        public static Guid? ToGuid(this string value)
        {
            if (null == value)
            {
                return null;
            }

            Guid guidValue;
            bool result = Guid.TryParse(value, out guidValue);
            return result ? guidValue : (Guid?) null;
        }

        public static T? ToEnum<T>(this string value) where T : struct
        {
            T enumValue;
            // Names match case-sensitively and numeric strings are accepted, so for FrequencyUnit
            // "Hours" and "60" both give Hours, while "5" succeeds with a value naming no member.
            bool result = Enum.TryParse(value, out enumValue);
            return result ? enumValue : (T?) null;
        }

        public static string ToMultilineHtml(this string text)
        {
            if (null == text)
            {
                return null;
            }

            // Only Environment.NewLine splits and empty pieces are dropped, so with a CR LF
            // newline "a\r\n\r\nb" becomes "a<br/>b"; each piece is HTML-encoded, leaving only the
            // breaks as markup.
            return string.Join("<br/>", text.Split(new[] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries)
                                            .Select(s => HttpUtility.HtmlEncode(s)));
        }
        
        /// <summary>
        /// Reads properties of the compile-time type TSource and writes to the runtime type of
        /// destination, only where a writable property has the same name and exactly the same type,
        /// so an int never fills an int?; other properties are left untouched.
        /// </summary>
        public static void CopyProperties<TSource>(this object destination, TSource source)
        {
            // Iterate the Properties of the source instance and  
            // populate their counterparts in destination from them. 
            PropertyInfo[] sourceProperties = typeof(TSource).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            Type destType = destination.GetType();
            
            foreach (PropertyInfo sourceProperty in sourceProperties)
            {
                object value = sourceProperty.GetValue(source, null);
                // get destination property 
                PropertyInfo destinationProperty = destType.GetProperty(sourceProperty.Name);
                if ((destinationProperty != null) &&
                    (sourceProperty.PropertyType == destinationProperty.PropertyType) &&
                    (destinationProperty.CanWrite == true))
                {
                    // Assign the value on the destination type. 
                    destinationProperty.SetValue(destination, value, null);
                }
            }        
        }

        public static string ToRouteKey(this RouteData routeData)
        {
            // Controller Home and action Index give "Home/Index".
            return routeData.Values["controller"] + "/" + routeData.Values["action"];
        }

        public static string GetDisplayString(this Enum enumValue)
        {
            // Enum resource strings are "EnumType_EnumValue", e.g. "VirtualMachineStates_off"
            string enumStringKey = string.Format(CultureInfo.CurrentCulture, "{0}_{1}", enumValue.GetType().Name, enumValue.ToString());
            // Return the localized string if it exists, otherwise return the enumValue.ToString()
            return Enums.ResourceManager.GetString(enumStringKey) ?? enumValue.ToString();
        }

        // Fixed based on specifications in RFC 3986
        [SuppressMessage("Microsoft.Design", "CA1054:UriParametersShouldNotBeStrings", MessageId = "0#")]
        [SuppressMessage("Microsoft.Design", "CA1055:UriReturnValuesShouldNotBeStrings")]
        public static string ResolveUrl(this string url)
        {
            // Empty text and paths rooted with a slash or backslash come back unchanged.
            if (((url.Length == 0) || (url[0] == '/')) || (url[0] == '\\'))
            {
                return url;
            }

            int index = url.IndexOf("://", StringComparison.Ordinal);
            if (index != -1)
            {
                int num5 = url.IndexOf('?');
                if ((num5 == -1) || (num5 > index))
                {
                    return url;
                }
            }

            StringBuilder builder = new StringBuilder();

            // The base is the application's virtual path with a trailing slash, so "/app" becomes
            // "/app/".
            builder.Append(HttpRuntime.AppDomainAppVirtualPath);

            if ((builder.Length == 0) || (builder[builder.Length - 1] != '/'))
            {
                builder.Append('/');
            }
            bool adjacentSlashes = false;
            bool skipFirstChars;
            // skipFirstChars means to ignoring leading "/" or "~/" in relative url
            if (((url.Length > 1) && (url[0] == '~')) && ((url[1] == '/') || (url[1] == '\\')))
            {
                // The "~/" prefix is removed and skipFirstChars stays true, so further leading
                // slashes are dropped against the base's own '/'.
                url = url.Substring(2);

                skipFirstChars = true;
            }
            else
            {
                skipFirstChars = false;
            }
            // Before a '?', each run of slashes or backslashes becomes one '/'; from the '?' on,
            // characters are copied unchanged, the '?' included. With base "/app/",
            // "~//a/\b?x=//y" gives "/app/a/b?x=//y", and "a/b" gives "/app/a/b".
            foreach (char ch in url)
            {
                if (!adjacentSlashes)// during before '?' is reached; check for "//" in a relative url
                {
                    if (ch == '?')
                    {
                        adjacentSlashes = true; // we have reached the '?' char so ignore any further "//" string patten
                    }
                    else
                    {
                        if ((ch == '/') || (ch == '\\'))
                        {
                            if (skipFirstChars)
                            {
                                continue;
                            }
                            builder.Append('/');

                            skipFirstChars = true;// to indicate that we have encountered at least 1 "/"
                            continue;
                        }
                        if (skipFirstChars) // we have enter the path portion of url; reset var
                        {
                            skipFirstChars = false;
                        }
                    }
                }

                builder.Append(ch);
            }
            return builder.ToString();
        }

        public static bool IsValidEmail(this string email)
        {
            bool invalid = false;
            if (String.IsNullOrEmpty(email))
            {
                return false;
            }

            // Use IdnMapping class to convert Unicode domain names.
            email = Regex.Replace(email, @"(@)(.+)$", delegate(Match match)
            {
                // The pattern runs from the first '@' to the end, so group 2 is everything after
                // it; IdnMapping turns that domain into ASCII, and a rejected domain sets invalid
                // rather than throwing out of Replace.
                var idn = new IdnMapping();
                // Pull out and process domain name (throws ArgumentException on invalid)
                string domainName = match.Groups[2].Value;

                try
                {
                    domainName = idn.GetAscii(domainName);
                }
                catch (ArgumentException)
                {
                    invalid = true;
                }

                return match.Groups[1].Value + domainName;
            });
            if (invalid)
            {
                return false;
            }

            // Return true if email is in valid e-mail format.
            const string pattern = @"^(?(\"")(\""[^\""]+?\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                                 @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]{2,17}))$";
            // The local part must be quoted, or start and end with a letter or digit with no two
            // dots together; the domain must be bracketed four groups of one to three digits, or
            // labels ending in a 2 to 17 character alphanumeric part, ignoring case.
            return Regex.IsMatch(email, pattern, RegexOptions.IgnoreCase);
        }
    }
}
