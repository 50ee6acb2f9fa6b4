/*
 * Extension methods on HtmlHelper that return raw markup strings for views; neither method reads
 * the helper argument.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;

namespace WellaNor.Web.SelfService.Helpers
{
    public static class HtmlHelpers
    {
        /// <summary>
        /// The leading space lets the fragment be written straight after an option tag's other
        /// attributes.
        /// </summary>
        private const string SelectedAttribute = " selected='selected'";

        /// <summary>
        /// Selects if match.
        /// </summary>
        /// <param name="helper">The html helper.</param>
        /// <param name="expected">The expected.</param>
        /// <param name="actual">The actual.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "helper")]
        public static string SelectedIfMatch(this HtmlHelper helper, object expected, object actual)
        {
            // A null on either side gives no attribute, so null never matches, not even null
            // against null.
            if (expected == null)
                return string.Empty;

            if (actual == null)
                return string.Empty;

            // This uses expected's Equals, so boxed values of different types such as int 1 and
            // long 1 do not match.
            if (!expected.Equals(actual))
                return string.Empty;

            return SelectedAttribute;
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "helper", Justification = "Extension method for label control.")]
        public static string Label(this HtmlHelper helper, string target, string text)
        {
            // For example, ("name", "Name") gives <label for='name'>Name</label>.
            return String.Format(CultureInfo.CurrentCulture, "<label for='{0}'>{1}</label>", target, text);
        }
    }
}
