using System.Diagnostics.CodeAnalysis;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Refactoring.Models
{
	/// <summary>
	/// Provides a model object for creating or updating a <see cref="Blueprint"/> for physical blueprint building.
	/// </summary>
	public class PhysicalBlueprintInputModel : BlueprintInputModel
	{
	}

	/// <summary>
	/// Provides a model object for view and display scenarios for a <see cref="Blueprint"/> for physical blueprint building.
	/// </summary>
	public class PhysicalBlueprintViewModel : PhysicalBlueprintInputModel
	{
	}
}
