/*
 * Frequency units with no zero member; Hours is sixty times Minutes.
 */
using System.Diagnostics.CodeAnalysis;

namespace WellaNor.Web.Common.Models
{
    [SuppressMessage("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue")]
    public enum FrequencyUnit
    {
        Minutes = 1,
        Hours = 60,
    }
}
