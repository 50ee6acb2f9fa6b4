/*
 * Declares a user input model holding only a name, and a view model that adds nothing to it.
 */
namespace WellaNor.Web.Common.Refactoring.Models
{
    using WellaNor.Web.Common.Refactoring.Models.Validation;
    using System.Diagnostics.CodeAnalysis;

    public class UserInputModel : ValidatableObject<UserInputModel>
    {
        public UserInputModel()
        {
        }

        /// <summary>
        /// Name is the only field, and no constructor here sets it.
        /// </summary>
        public string Name { get; set; }
    }

    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are grouped by model type")]
    public class UserViewModel : UserInputModel
    {
        public UserViewModel()
        {
        }
    }
}
