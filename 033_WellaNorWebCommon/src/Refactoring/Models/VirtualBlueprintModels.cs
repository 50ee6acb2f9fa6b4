using System.Diagnostics.CodeAnalysis;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Refactoring.Models
{
	/// <summary>
	/// Provides a model object for creating or updating a <see cref="Blueprint"/> for virtual blueprint building.
	/// </summary>
	public class VirtualBlueprintInputModel : BlueprintInputModel
	{
		/// <summary>
		/// Gets or sets the number of archive days.
		/// </summary>
		public int ArchiveDays { get; set; }
	}

	/// <summary>
	/// Provides a model object for view and display scenarios for a <see cref="Blueprint"/> for virtual blueprint building.
	/// </summary>
	public class VirtualBlueprintViewModel : VirtualBlueprintInputModel
	{
	}
}
