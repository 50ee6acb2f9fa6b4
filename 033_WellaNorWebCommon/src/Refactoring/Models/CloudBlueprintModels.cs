using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Refactoring.Models.Validation;

namespace WellaNor.Web.Common.Refactoring.Models
{
	/// <summary>
	/// Provides a model object for creating or updating a <see cref="Blueprint"/> for cloud blueprint building.
	/// </summary>
	public class CloudBlueprintInputModel : BlueprintInputModel
	{
	}

	/// <summary>
	/// Provides a model object for view and display scenarios for a <see cref="Blueprint"/> for cloud blueprint building.
	/// </summary>
	public class CloudBlueprintViewModel : CloudBlueprintInputModel
	{
	}
}
