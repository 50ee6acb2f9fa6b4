namespace EvteTo.RaldaVik.Management.Commands.AddInViews
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Prescribes the addIn parameter extensions.
    /// </summary>
    public static class CommandParameterExtensions
    {
        /// <summary>
        /// Gets the value associated with the specified argument key.
        /// </summary>
        /// <param name="parameters">The addin parameters.</param>
        /// <param name="argumentKey">The argument key.</param>
        /// <returns>Returns the argument value.</returns>
        public static string GetValue(this IList<ICommandParameter> parameters, string argumentKey)
        {
            // A null default means an absent key yields null, which the typed getters below use to
            // tell that the key is absent.
            return GetValue(parameters, argumentKey, null);
        }

        /// <summary>
        /// Gets the value associated with the specified argument key.
        /// </summary>
        /// <param name="parameters">The add in parameters.</param>
        /// <param name="argumentKey">The argument key.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>Returns the argument value.</returns>
        public static string GetValue(this IList<ICommandParameter> parameters, string argumentKey, string defaultValue)
        {
            // Keys match ordinally ignoring case, and the first match wins when a key repeats. A
            // present key whose Value is null falls back to defaultValue just like an absent key.
            // Every parameter Key must be non-null.
            return parameters
                .Where(p => p.Key.Equals(argumentKey, StringComparison.OrdinalIgnoreCase))
                .Select(p => p.Value)
                .FirstOrDefault() ?? defaultValue;
        }
        
        /// <summary>
        /// Gets the value associated with the specified argument key and validates it using the specified regular expression.
        /// </summary>
        /// <param name="parameters">The add in parameters.</param>
        /// <param name="argumentKey">The argument key.</param>
        /// <param name="regexPattern">The regular expression pattern.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>Returns the argument value.</returns>
        public static string GetRegexValidatedValue(this IList<ICommandParameter> parameters, string argumentKey, string regexPattern, string defaultValue)
        {
            // Unlike GetValue, this key match is case-sensitive, so "Name" does not find "name".
            var value = parameters.Where(p => p.Key.Equals(argumentKey))
                .Select(p => p.Value).FirstOrDefault() ?? defaultValue;

            // The pattern matches anywhere unless it is anchored, so "\d+" accepts "a1". An absent
            // key with a null default leaves value null, and Regex.IsMatch then throws
            // ArgumentNullException.
            if (!Regex.IsMatch(value, regexPattern))
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, AddInViewsResources.InvalidArgumentValue, value, argumentKey));
            }

            return value;
        }

        /// <summary>
        /// Gets the boolean value associated with the specified argument key.
        /// </summary>
        /// <param name="parameters">The add in parameters.</param>
        /// <param name="argumentKey">The argument key.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>Returns the argument value.</returns>
        public static bool GetBoolean(this IList<ICommandParameter> parameters, string argumentKey, bool defaultValue)
        {
            var valueAsString = GetValue(parameters, argumentKey);
            // Only an absent or null value takes the default; an empty string fails to parse and
            // throws.
            if (valueAsString == null)
            {
                return defaultValue;
            }

            bool valueAsBool;
            // bool.TryParse ignores case and surrounding white space, so " TRUE " is accepted.
            if (bool.TryParse(valueAsString, out valueAsBool))
            {
                return valueAsBool;
            }

            throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, AddInViewsResources.InvalidArgumentValue, valueAsString, argumentKey));
        }

        /// <summary>
        /// Gets the int value associated with the specified argument key.
        /// </summary>
        /// <param name="parameters">The add in parameters.</param>
        /// <param name="argumentKey">The argument key.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>Returns the argument value.</returns>
        public static int GetInt32(this IList<ICommandParameter> parameters, string argumentKey, int defaultValue)
        {
            var valueAsString = GetValue(parameters, argumentKey);
            if (valueAsString == null)
            {
                return defaultValue;
            }

            int valueAsInt;
            // Parsing uses the current culture; out-of-range text such as "2147483648" fails and
            // throws.
            if (int.TryParse(valueAsString, out valueAsInt))
            {
                return valueAsInt;
            }

            throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, AddInViewsResources.InvalidArgumentValue, valueAsString, argumentKey));
        }
    }
}
