/*
 * Two resource-matching modes; AtLeast is zero, and so the default.
 */
namespace WellaNor.Web.Common.Models
{
    public enum TemplateResourceMatch
    {
        AtLeast,
        Exactly
    }
}
