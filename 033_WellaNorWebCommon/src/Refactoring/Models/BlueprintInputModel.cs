using WellaNor.Web.Common.Refactoring.Models.Validation;

namespace WellaNor.Web.Common.Refactoring.Models
{
    /// <summary>
    /// The base of the blueprint input models (virtual, physical and cloud).
    /// </summary>
    public class BlueprintInputModel : ValidatableObject<BlueprintInputModel>
    {
    }
}
