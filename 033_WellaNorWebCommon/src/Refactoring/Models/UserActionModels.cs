/*
 * Declares an empty user-action input model and view model, which carry no data and only tie the
 * types into the ValidatableObject validation base.
 */
namespace WellaNor.Web.Common.Refactoring.Models
{
    using WellaNor.ManagementModel;
    using WellaNor.Web.Common.Refactoring.Models.Validation;
    using System.Diagnostics.CodeAnalysis;

    public class UserActionInputModel : ValidatableObject<UserActionInputModel>
    {
        public UserActionInputModel()
        {
        }
    }

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are grouped by model type")]
    public class UserActionViewModel : UserActionInputModel
    {
        public UserActionViewModel()
        {
        }
    }
}
