using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace EvteTo.RaldaVik.Utilities
{
	#region Using Directives

	using System.Collections.ObjectModel;

	#endregion

	/// <summary>
	///   Provide syntax manipulation helper functions.
	/// </summary>
	public static class SyntaxHelper
	{
		#region Constants and Fields

		/// <summary>
		/// Binding flags used to retrieve properties and fields.
		/// </summary>
		private static readonly BindingFlags GetFlags = BindingFlags.Public | BindingFlags.GetProperty |
																										BindingFlags.Instance | BindingFlags.GetField;

		#endregion

		#region Public Methods

		/// <summary>
		///   Prepare a string template by making some replacements.
		/// </summary>
		/// <param name="template"> The string. </param>
		/// <param name="input"> The input used to make replacements. </param>
		/// <returns> The <see cref="string" /> . </returns>
		public static string PreprocessDictionary(string template, object input)
		{
			// Every public instance property and field of the input becomes a placeholder key, so
			// a template can only use names that exist on the input's type.
			Dictionary<string, object> dictionary = Dictionary(input);
			foreach (KeyValuePair<string, object> replacement in dictionary)
			{
				// The format string yields "{{Key}}" after escaping, so a property named Port
				// replaces every "{{Port}}" in the template; a null value becomes an empty string.
				template = template.Replace("{{{{{0}}}}}".FormatString(replacement.Key), replacement.Value == null ? string.Empty : replacement.Value.ToString());
			}

			return template;
		}

		/// <summary>Convert an object to a dictionary.</summary>
		/// <param name="input">The input object to convert.</param>
		/// <returns>A <see cref="Dictionary{TKey,TValue}"/> instance. </returns>
		public static Dictionary<string, object> Dictionary(object input)
		{
			return Dictionary(input, propertiesToInclude: null);
		}

		/// <summary>Convert an object to a dictionary.</summary>
		/// <param name="input">The input object to convert.</param>
		/// <param name="propertiesToInclude">A list of the names of the properties to copy from the input object to the dictionary. Optional parameter.</param>
		/// <returns>A <see cref="Dictionary{TKey,TValue}"/> instance. </returns>
		public static Dictionary<string, object> Dictionary(object input, Collection<string> propertiesToInclude)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			// Properties are added before fields, and both go into one dictionary, so a property
			// and a field sharing a name would make Add throw.
			foreach (PropertyInfo property in input.GetType().GetProperties(GetFlags))
			{
				// A null filter copies every member; an empty filter copies none.
				if (propertiesToInclude == null || propertiesToInclude.Contains(property.Name))
				{
					dictionary.Add(property.Name, property.GetValue(input, new object[0]));
				}
			}

			foreach (FieldInfo field in input.GetType().GetFields(GetFlags))
			{
				if (propertiesToInclude == null || propertiesToInclude.Contains(field.Name))
				{
					dictionary.Add(field.Name, field.GetValue(input));
				}
			}

			return dictionary;
		}

		/// <summary>
		/// Separates the user from the domain in a valid domain\user value.
		/// </summary>
		/// <param name="domainUser">Valid domain\user value.</param>
		/// <returns>The user.</returns>
		public static string ParseDomainUser(string domainUser)
		{
			int index = domainUser.IndexOf(@"\", StringComparison.OrdinalIgnoreCase);
			// Input with no backslash yields an empty string rather than the whole value, so a
			// bare user name is never returned.
			return index > -1 ? domainUser.Substring(index + 1, domainUser.Length - (index + 1)) : string.Empty;
		}

		/// <summary>
		/// Separates the domain from the user in a valid domain\user value.
		/// </summary>
		/// <param name="domainUser">Valid domain\user value.</param>
		/// <returns>The domain.</returns>
		public static string ParseDomainName(string domainUser)
		{
			int index = domainUser.IndexOf(@"\", StringComparison.OrdinalIgnoreCase);
			return index > -1 ? domainUser.Substring(0, index) : string.Empty;
		}

		/// <summary>
		/// Try to convert a string to a valid uri.
		/// </summary>
		/// <param name="address">A web service address that doesn't include a scheme and parameters.</param>
		/// <returns>The uri address.</returns>
		public static Uri GetValidUri(string address)
		{
			// An address that is not an absolute uri is taken as an https address, which still
			// throws for input it cannot parse.
			Uri validUri;
			if (!Uri.TryCreate(address, UriKind.Absolute, out validUri))
			{
				validUri = new Uri(Uri.UriSchemeHttps + "://" + address);
			}

			bool isHttps = validUri.Scheme == Uri.UriSchemeHttps;
			bool isHttp = validUri.Scheme == Uri.UriSchemeHttp;
			string[] parts = address.RemoveSubstrings(Uri.UriSchemeHttps + "://", Uri.UriSchemeHttp + "://").Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
			int port;
			// Only an exact host:port pair with a numeric port is rebuilt; any other shape falls
			// through and returns the parsed address unchanged.
			if (parts.Length > 1 && parts.Length < 3 && int.TryParse(parts[1], out port))
			{
				// If it was incorrectly entered as https or scheme, uri becomes  http://example.domain.com:port/, regardless that the port is 443
				// This severely limits the ability to web request https invalid https endpoints through this method.
				if ((!isHttp && !isHttps) || isHttps)
				{
					// Reached when the address is https or has neither scheme, so an address with
					// no scheme but a port is rebuilt as https.
					return validUri = new UriBuilder(Uri.UriSchemeHttps, parts[0], port).Uri;
				}

				if (isHttp)
				{
					return validUri = new UriBuilder(Uri.UriSchemeHttp, parts[0], port).Uri;
				}
			}

			return validUri;
		}

		/// <summary>
		///   Tries to do a comprehensive job at recovering the most detailed exception information.
		/// </summary>
		/// <param name="exception">The exception.</param>
		/// <returns>Exception. If an exception is passed as parameter the innermost one is returned.</returns>
		public static Exception GetInnermostException(Exception exception)
		{
			Exception currentException = exception;
			if (exception != null)
			{
				// A null argument skips the loop and returns null; otherwise the chain is followed
				// to its last inner exception.
				while (currentException.InnerException != null)
				{
					currentException = currentException.InnerException;
				}
			}

			return currentException;
		}

		#endregion
	}
}
