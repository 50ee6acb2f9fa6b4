/*
 * Enumerates four template actions: Create or one of three clone kinds.
 */
namespace WellaNor.Web.Common.Models
{
    public enum TemplateAction
    {
        Create,
        FullClone,
        LinkedClone,
        NetAppFlexClone
    }
}
