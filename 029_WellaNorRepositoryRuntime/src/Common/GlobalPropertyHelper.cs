namespace WellaNor.Repository.Runtime.Common
{
    using System.Globalization;
    using System.Linq;
    using WellaNor.Repository.Runtime.CoreModel;

    /// <summary>
    /// Utility class for retrieving global properties.
    /// </summary>
    internal static class GlobalPropertyHelper
    {
        /// <summary>
        /// Gets a global property from the db.
        /// </summary>
        /// <param name="coreModelContext">The core model context to use</param>
        /// <param name="propertyName">The property name to get.</param>
        /// <param name="throwIfPropertyNotFound">If true then this method will throw if the property is not found in the GlobalProperty table.</param>
        /// <returns>The property value from the GlobalProperty table, if not found and throwIfPropertyNotFound is false returns null.</returns>
        public static string GetGlobalPropertyItemValue(CoreModelEntities coreModelContext, string propertyName, bool throwIfPropertyNotFound)
        {
            // Returns the first row with this name; duplicate names are not detected.
            var property = coreModelContext.GlobalPropertyItems.Where(prop => prop.Name == propertyName).FirstOrDefault();

            if (property != null)
            {
                return property.Value;
            }

            if (throwIfPropertyNotFound)
            {
                // The message is formatted with the current culture because it comes from the
                // resource string.
                var exceptionMessage = string.Format(CultureInfo.CurrentCulture, RuntimeStrings.PropertyNotFound, propertyName);
                // Callers that pass true for required installation properties fail at
                // initialization instead of getting null.
                throw new PropertyNotFoundException(exceptionMessage);
            }

            return null;
        }
    }
}
