using System.Diagnostics.CodeAnalysis;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Refactoring.Models
{
	/// <summary>
	/// Provides a model object for description and display states for a <see cref="Blueprint"/>.
	/// </summary>
	[SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are grouped by model type")]
	public class BlueprintViewModel : BlueprintInputModel
	{
	}
}
