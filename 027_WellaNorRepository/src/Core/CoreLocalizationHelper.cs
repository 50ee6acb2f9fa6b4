/*
 * Supplies a fixed en-US CultureInfo as the default locale, fetched through GetCultureInfo on
 * every read.
 */
using System.Globalization;

namespace WellaNor.Repository.Core
{
    public static class CoreLocalizationHelper
    {
        private const string DefaultLocaleRegionName = "en-US";

        public static CultureInfo DefaultLocale
        {
            get { return CultureInfo.GetCultureInfo(DefaultLocaleRegionName); }
        }
    }
}
